// Stand-in for Plugin.InputKit, which no registry here serves: a check box with a caption. A tap
// toggles it and raises CheckChanged. Nothing is drawn.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : ContentView
    {
        public enum CheckType
        {
            Box,
            Check,
            Cross,
            Star
        }

        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false,
            propertyChanged: (b, o, n) => ((CheckBox)b).CheckChanged?.Invoke(b, EventArgs.Empty));

        public event EventHandler CheckChanged;

        public CheckBox()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsChecked = !IsChecked;
            GestureRecognizers.Add(tap);
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public string Text { get; set; }
        public CheckType Type { get; set; }
        public Color Color { get; set; }
        public Color BoxBackgroundColor { get; set; }
        public Color TextColor { get; set; }
    }
}
