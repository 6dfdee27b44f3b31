using Common;
using Common.Config;
using Common.Enum;
using Common.Extension;
using Common.GlobalProperties;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Imports;
using Common.Model.View;
using CoreNerpCashRt;
using Client.CommonControls;
using Client.Modules.Invoice;
using Client.Modules.Items;
using Client.Services;
using NerpLabels;
using Client.Search;
using ReportManager;
using Client.Modules._Generics.ControlPanelAncestral;
using Common.Model.DocumentPaymentsScadenze;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Interfaces;
using Result = Common.ResultSaveAncestralModel;

namespace Client.Modules._Documents.Wizard
{
    public partial class Wizard_SuppInvoice : IDestinazioneLetturaIa
    {
    }
}
