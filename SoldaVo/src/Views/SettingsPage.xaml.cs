/*
 * Builds a settings form at runtime from the parameter list of an AppSettings instance and writes
 * user edits straight back to it. Each parameter gets a description label plus either a text entry
 * or, for bool values, a switch, followed by a thin gray separator line. Every control stores its
 * parameter's name in ClassId, and the change handlers use that name to find the matching
 * parameter, set its value and call ParametersChangesSave.
 */
using SoldaVo.Models;
using Xamarin.Forms;

namespace SoldaVo.Views
{
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Single instance shared by the constructor and the handlers, so edits change the same
        /// parameter objects that are saved.
        /// </summary>
        AppSettings appSettings;

        public SettingsPage()
        {
            InitializeComponent();

            appSettings = new AppSettings();

            foreach (var parameter in appSettings.DynamicParameters)
            {
                AddLabelAndEntryOrSwitch(parameter);
                AddBoxView();
            }
        }

        private void AddLabelAndEntryOrSwitch(Parameter parameter)
        {
            // The two checks are complementary, so exactly one control kind is added per
            // parameter.
            if (parameter.Value.GetType() != typeof(bool))
            {
                Label parameterDescription = new Label() { Text = parameter.Description };

                EntriesStackLayout.Children.Add(parameterDescription);

                // string.Format turns a value such as 5 into the text "5".
                Entry parameterValue = new Entry
                {
                    ClassId = parameter.Name,
                    Text = string.Format("{0}", parameter.Value),
                };

                parameterValue.TextChanged += Entry_TextChanged;

                EntriesStackLayout.Children.Add(parameterValue);
            }

            if (parameter.Value.GetType() == typeof(bool))
            {
                Grid grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // Star widths of 0.7 and 0.3 give the label 70% and the switch 30% of the row
                // width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

                Label parameterDescriptionSwitch = new Label()
                {
                    Text = parameter.Description,
                };

                // The cast holds because this branch runs only when the value's type is bool.
                Switch parameterValueSwitch = new Switch { IsToggled = (bool)parameter.Value, ClassId = parameter.Name };

                parameterValueSwitch.Toggled += Switch_Toggled;

                grid.Children.Add(parameterDescriptionSwitch, 0, 0);
                grid.Children.Add(parameterValueSwitch, 1, 0);

                EntriesStackLayout.Children.Add(grid);
            }
        }

        private void AddBoxView()
        {
            BoxView boxView = new BoxView()
            {
                Color = Color.LightGray,
                HeightRequest = 1,
                Margin = new Thickness(0)
            };

            EntriesStackLayout.Children.Add(boxView);
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            Switch toggle = (Switch)sender;

            foreach (var parameter in appSettings.DynamicParameters)
            {
                // A match on name updates and saves every parameter with that name, not just the
                // first.
                if (parameter.Name == toggle.ClassId)
                {
                    parameter.Value = toggle.IsToggled;
                    appSettings.ParametersChangesSave();
                }
            }
        }

        private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;

            foreach (var parameter in appSettings.DynamicParameters)
            {
                if (parameter.Name == checkBox.ClassId)
                {
                    parameter.Value = checkBox.IsChecked;
                    appSettings.ParametersChangesSave();
                }
            }
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;

            foreach (var parameter in appSettings.DynamicParameters)
            {
                if (parameter.Name == entry.ClassId)
                {
                    // The raw text is stored, so a numeric value becomes a string here, and a save
                    // runs on each text change.
                    parameter.Value = entry.Text;
                    appSettings.ParametersChangesSave();
                }
            }
        }

    }
}
