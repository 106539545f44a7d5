/*
 * Adds a numeric range to CProperty<T> and refuses any write outside it. The limits are doubles
 * whatever T is, and they default to the full double range. Only int and double values can pass
 * the check. A rejected value leaves the property unchanged and shows a modal message box.
 */
using System;
using System.Windows; // MessageBox

namespace telrara.Objects
{
    public class CLimitedProperty<T> : CProperty<T>, ILimitedProperty
    {
        protected double _MinValue = Double.MinValue;
        protected double _MaxValue = Double.MaxValue;

        public CLimitedProperty() : base()
        {
        }

        public CLimitedProperty(string name, IObject linkedObject, string fieldName) : base(name, linkedObject, fieldName)
        {
        }

        public double MinValue
        {
            get
            {
                return _MinValue;
            }

            set
            {
                _MinValue = value;
            }
        }

        public double MaxValue
        {
            get
            {
                return _MaxValue;
            }

            set
            {
                _MaxValue = value;
            }
        }

        /// <summary>
        /// The check runs first, so an out-of-range value never reaches the stored value, the bound
        /// field or the change notifications.
        /// </summary>
        public override bool setValue(T value)
        {
            return checkValue(value) && base.setValue(value);
        }

        /// <summary>
        /// Returns false when the value is below MinValue or above MaxValue, and shows a message
        /// with the limits, the object's name and the display name. With MinValue 0 and MaxValue
        /// 10, 12 is refused and 10 accepted. NaN doubles always pass. Any T other than int or
        /// double returns false without a message.
        /// </summary>
        public bool checkValue(T value)
        {
            Action<string> showErrorMessage = (sMsg) =>
            {
                var sObjectName = (_linkedObject != null && !string.IsNullOrWhiteSpace(_linkedObject.getName()))
                    ? (_linkedObject.getName() + ". ")
                    : string.Empty;
                MessageBox.Show(sMsg + ".\n" + sObjectName + DisplayName,
                                "Ошибка!",
                                MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
            };

            bool bRes = false;
            var sErrorMessage = string.Format("Выход за диапазон min={0} max={1}", MinValue, MaxValue);
            if (typeof(T) == typeof(Int32))
            {
                Int32 val = Convert.ToInt32(value);
                if (val < MinValue)
                    showErrorMessage(sErrorMessage);
                else if (val > MaxValue)
                    showErrorMessage(sErrorMessage);
                else
                    bRes = true;
            }
            else if (typeof(T) == typeof(Double))
            {
                double val = Convert.ToDouble(value);
                if (Double.IsNaN(val))
                    bRes = true;
                else if (val < MinValue)
                    showErrorMessage(sErrorMessage);
                else if (val > MaxValue)
                    showErrorMessage(sErrorMessage);
                else
                    bRes = true;
            }
            return bRes;
        }
    }
}
