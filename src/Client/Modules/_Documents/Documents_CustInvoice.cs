/*
 * Fills the filter panel of the customer invoice list and stores each control in a field.
 * GetFilterCustInvoice reads those fields, and clearFieldFilterCustInvoice resets them. The start
 * date defaults to the first of the year. The three status checkboxes start undetermined. A
 * default numeration is preselected only on one server configuration.
 */
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Common.BindingConverter;
using System.Windows;
using Client.ObjectProviders;
using System.Windows.Controls;
using Common.Enum;
using Common.Service.ServiceHelper;
using Common.Service.ServiceModel.Documents;
using NerpLabels._Labels;
using _Labels = NerpLabels._Labels.Labels;
using StandardHelper;
using StandardHelper.Helper;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using CR_ClientManagerService;
using Client.Services;
using Common;
using Common.StringFormat;
using Common.Helper.Extention;

namespace Client.Modules._Documents
{
    public partial class Documents
    {

        void createFastTabFilterCustInvoice(WrapPanel wrapPanel)
        {
            _txtDocumentCode = CiD.AddTextBox(wrapPanel, _Labels.DocumentCode);
            _dtpDateFrom = CiD.AddDatePicker(wrapPanel, _Labels.DateFrom);
            _dtpDateFrom.SelectedDate = DateTimeHelper.GetFirstOfTheYears();
            _dtpDateTo = CiD.AddDatePicker(wrapPanel, _Labels.DateTo);

            _cmbWarehouse = CiD.AddVirtualComboBox(wrapPanel, _Labels.Warehouse, new WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse", "ID");
            _cmbCustomer = CiD.AddVirtualComboBox(wrapPanel, _Labels.Customer, new CustomersProvider(_service, getFilterCustomers), 20, "Customer", "ID");
            _cmbNumeration = CiD.AddComboBox(wrapPanel, _Labels.Numerations);
            // The numeration list comes from the service. A null response leaves the source null,
            // so the combo box has no items.
            CiD.AddSource(_cmbNumeration, _service.GetItemPrefix(getFilterNumerations())?.NumerationsModels, "ID", "PrefixSuffix");
            // Only when CeDiType is LR_Server and the token's server type is not Export is
            // _numerationID fetched and preselected. Otherwise it keeps its earlier value, which
            // is also what clearFieldFilterCustInvoice restores.
            if (Common.GlobalProperties.GlobalProperty.Instance().CeDiType == CeDiType.LR_Server && Common.GlobalProperties.GlobalProperty.Instance().Token.ServerType != ServerType.Export)
            {
                var numType = _documentType.GetDocumentTypeAttribute().NumerationType;
                GetDefaultNumerationDefaultResponse? defaultResponse = _service.GetDefaultNumerationDefault(numType);
                _numerationID = defaultResponse?.NumerationsModel?.ID;
                _cmbNumeration.SelectedValue = _numerationID;
            }
            _chkPaid = CiD.AddCheckBox(wrapPanel, _Labels.Paid);
            // The three-state checkbox starts at null, so GetFilterCustInvoice passes null for
            // Paid until the user picks a state.
            _chkPaid.IsThreeState = true;
            _chkPaid.IsChecked = null;
            _chkConfirmed = CiD.AddCheckBox(wrapPanel, _Labels.Confirmed);
            _chkConfirmed.IsThreeState = true;
            _chkConfirmed.IsChecked = null;
            _chkClose = CiD.AddCheckBox(wrapPanel, _Labels.Close);
            _chkClose.IsThreeState = true;
            _chkClose.IsChecked = null;
        }
    }
}
