// Stand-in for Syncfusion's SfCircularProgressBar: shows its progress (0-100) as a label.
using Xamarin.Forms;

namespace Syncfusion.XForms.ProgressBar
{
    public class SfCircularProgressBar : ContentView
    {
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(double), typeof(SfCircularProgressBar), 0d,
                propertyChanged: (bindable, oldValue, newValue) => ((SfCircularProgressBar)bindable).ShowProgress());

        readonly Label _label = new Label();

        public SfCircularProgressBar()
        {
            Content = _label;
            ShowProgress();
        }

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        void ShowProgress()
        {
            // Shows the value as text, rounded to a whole number with " %"; Syncfusion's control
            // draws a circular progress ring.
            _label.Text = Progress.ToString("0", System.Globalization.CultureInfo.InvariantCulture) + " %";
        }
    }
}
