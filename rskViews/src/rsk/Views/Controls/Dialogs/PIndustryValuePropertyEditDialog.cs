using System.Windows;
using System.Windows.Controls;
using telrara.Buses;
using telrara.Common;
using telrara.Objects;

namespace rsk.Views.Controls.Dialogs
{
    /// <summary>
    /// The time a group spends at work: hours a day and days a year. OK writes them, their product
    /// (HoursInYear) and qnm, that product's share of the 8760 hours of a year (8 h x 247 days
    /// gives 0.226), to LinkedObject, then closes the window that holds this control.
    /// </summary>
    public class PIndustryValuePropertyEditDialog : UserControl
    {
        private readonly TextBox _txtHoursInDay = new TextBox() { Margin = new Thickness(5) };
        private readonly TextBox _txtDaysInYear = new TextBox() { Margin = new Thickness(5) };
        private IObject _linkedObject;

        public PIndustryValuePropertyEditDialog()
        {
            Button btnOk = new Button() { Content = LocalizerBus.getL("OK"), Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Right };
            btnOk.Click += onOkClick;
            StackPanel panel = new StackPanel();
            panel.Children.Add(new Label() { Content = LocalizerBus.getL("HiD") });
            panel.Children.Add(_txtHoursInDay);
            panel.Children.Add(new Label() { Content = LocalizerBus.getL("DiY") });
            panel.Children.Add(_txtDaysInYear);
            panel.Children.Add(btnOk);
            Content = panel;
        }

        public IObject LinkedObject
        {
            get { return _linkedObject; }
            set
            {
                _linkedObject = value;
                _txtHoursInDay.Text = _linkedObject.getProperty("HoursInDay").getValueAsObject().ToString();
                _txtDaysInYear.Text = _linkedObject.getProperty("DaysInYear").getValueAsObject().ToString();
            }
        }

        /// <summary>
        /// Text that is not a number leaves the object unchanged.
        /// </summary>
        private void onOkClick(object sender, RoutedEventArgs e)
        {
            double hoursInDay, daysInYear;
            if (CCommonFunctions.TryStrToDouble(_txtHoursInDay.Text, out hoursInDay) && CCommonFunctions.TryStrToDouble(_txtDaysInYear.Text, out daysInYear))
            {
                _linkedObject.setPropertyValue("HoursInDay", hoursInDay);
                _linkedObject.setPropertyValue("DaysInYear", daysInYear);
                _linkedObject.setPropertyValue("HoursInYear", hoursInDay * daysInYear);
                _linkedObject.setPropertyValue("qnm", hoursInDay * daysInYear / 8760);
            }
            Window.GetWindow(this).Close();
        }
    }
}
