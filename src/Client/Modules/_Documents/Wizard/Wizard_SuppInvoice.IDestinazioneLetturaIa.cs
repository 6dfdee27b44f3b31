using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Imports;
using Common.Model.View;
using Client.Services;
using NerpLabels;
using ReportManager;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;

namespace Client.Modules._Documents.Wizard
{
    public partial class Wizard_SuppInvoice : IDestinazioneLetturaIa
    {
    }
}
