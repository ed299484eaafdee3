using System.Globalization;
using System.Windows.Controls;
using System.Windows;

namespace PLL_Setting
{
    /// <summary>
    /// Checks a text entry against MinValue and MaxValue, which default to the full int range.
    /// </summary>
    public class InputValidationRule : ValidationRule
    {

        public InputValidationRule()
        {
            this.MinValue = new() { Value = int.MinValue };
            this.MaxValue = new() { Value = int.MaxValue };
        }

        public DependencyInt MinValue { get; set; }
        public DependencyInt MaxValue { get; set; }

        // Overrides the Validate method of our input validation logic.  This method is  
        // part of the ValidationRule abstract class. The method parameters are:  
        // value - new value obtained from the input change  
        // cultureInfo - not used here  
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return new ValidationResult(false, "値がNullです");
            }

            // Parsing uses the current culture.
            if (!float.TryParse(value.ToString(), out float floatValue))
            {
                return new ValidationResult(false, "値の形式が不正です");
            }
            // Both bounds are inclusive.
            if ((floatValue < this.MinValue.Value || this.MaxValue.Value < floatValue))
            {
                return new ValidationResult(false, "値が範囲外です");
            }

            // Rejects a value that rounding to three decimals changes, so more than three decimals
            // fail.
            if ((float)Math.Round(floatValue, 3) != floatValue)
            {
                return new ValidationResult(false, "値は小数点3桁以内にしてください");
            }

            return ValidationResult.ValidResult;
        }

    }

    public class DependencyInt : DependencyObject
    {
        public float Value
        {
            // An unset Value reads as 0.
            get { return (float)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(float), typeof(DependencyInt));
    }
}
