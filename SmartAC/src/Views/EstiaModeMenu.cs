/*
 * A Xamarin.Forms view showing four status buttons: compressor, boiler, electrical heat and pump.
 * The constructor sets the grid's column spacing from the screen width. The bindable status
 * property is two-way, and each new value runs a static callback. That callback maps each status
 * field to an image and an opacity on the matching named control.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using SmartAC.Models.EstiaModels;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EstiaModeMenu : ContentView
    {
        /// <summary>
        /// Defaults to null, so the buttons keep their XAML look until a status object is bound.
        /// The callback fires on each change.
        /// </summary>
        public static readonly BindableProperty ModeMenuStatusProperty = BindableProperty.Create(
            nameof(ModeMenuStatus),
            typeof(EstiaModeMenuStatus),
            typeof(EstiaModeMenu),
            null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: ModeMenuStatusPropertyChanged);

        public EstiaModeMenu()
        {
            InitializeComponent();

            // The cast applies to the difference before integer division, so the result is
            // truncated. Example: width 375 gives (375 - 144) / 4 = 57, which a phone clamps to 32
            // and a tablet keeps. Width 800 gives 164, which a tablet clamps to 96.
            int paddingSize = (int)(App.ScreenWidth - 144) / 4;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                if (paddingSize > 96)
                {
                    paddingSize = 96;
                }
            }
            else
            {
                if (paddingSize > 32)
                {
                    paddingSize = 32;
                }
            }

            // gridLayout is the grid declared in the XAML that InitializeComponent has just
            // loaded, so this must follow that call.
            this.gridLayout.ColumnSpacing = paddingSize;
        }

        /// <summary>
        /// Wraps the bindable property so bindings and code share the same stored value and both
        /// raise the change callback.
        /// </summary>
        public EstiaModeMenuStatus ModeMenuStatus
        {
            get
            {
                return (EstiaModeMenuStatus) GetValue(ModeMenuStatusProperty);
            }
            set
            {
                SetValue(ModeMenuStatusProperty, value);
            }
        }

        /// <summary>
        /// Runs on the UI element whose property changed. A null or non-status new value skips
        /// every update, so the buttons keep whatever state they showed before.
        /// </summary>
        private static void ModeMenuStatusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            EstiaModeMenu estiaModeMenu = bindable as EstiaModeMenu;

            EstiaModeMenuStatus estiaModeMenuStatus = newValue as EstiaModeMenuStatus;

            if (estiaModeMenuStatus != null)
            {
                // --------------------------------------- Compressor ON/OFF Button -----------------------------------------

                if (estiaModeMenuStatus.Compressor == EstiaModeMenuStatusEnum.ON)
                {
                    estiaModeMenu.compressor.ImageSource = "compressor_on";
                    estiaModeMenu.compressor.Opacity = 1.0;
                }
                else
                {
                    // Off uses the same image as on. Only the 0.3 opacity makes the button look
                    // disabled.
                    estiaModeMenu.compressor.ImageSource = "compressor_on";
                    estiaModeMenu.compressor.Opacity = 0.3;
                }
                // --------------------------------------- Boiler ON/OFF Button -----------------------------------------
                if (estiaModeMenuStatus.Boiler == EstiaModeMenuStatusEnum.ON)
                {
                    estiaModeMenu.boiler.ImageSource = "boiler_on";
                    estiaModeMenu.boiler.Opacity = 1.0;
                }
                else
                {
                    estiaModeMenu.boiler.ImageSource = "boiler_on";
                    estiaModeMenu.boiler.Opacity = 0.3;
                }
                // -------------------------------------- Elec Heat Button --------------------------------------

                if (estiaModeMenuStatus.ElectricalHeat == EstiaModeMenuStatusEnum.HEAT_FULL)
                {
                    // Each of the three heat values has its own image at full opacity. Any other
                    // value falls through to the generic image dimmed.
                    estiaModeMenu.electricalheat.ImageSource = "ele_heat_full_on";
                    estiaModeMenu.electricalheat.Opacity = 1.0;
                }
                else if (estiaModeMenuStatus.ElectricalHeat == EstiaModeMenuStatusEnum.HEAT_HYDRO)
                {
                    estiaModeMenu.electricalheat.ImageSource = "ele_heat_hydro_on";
                    estiaModeMenu.electricalheat.Opacity = 1.0;
                }
                else if (estiaModeMenuStatus.ElectricalHeat == EstiaModeMenuStatusEnum.HEAT_TANK)
                {
                    estiaModeMenu.electricalheat.ImageSource = "ele_heat_tank_on";
                    estiaModeMenu.electricalheat.Opacity = 1.0;
                }
                else
                {
                    estiaModeMenu.electricalheat.ImageSource = "ele_heat_on";
                    estiaModeMenu.electricalheat.Opacity = 0.3;
                }

                // -------------------------------------- Pump Button --------------------------------------
                if (estiaModeMenuStatus.Pump == EstiaModeMenuStatusEnum.PUMP_FULL)
                {
                    // Full, 1 and 2 each pick a separate image at full opacity. Like the heat
                    // button, any other value is dimmed.
                    estiaModeMenu.pump.ImageSource = "pump_full";
                    estiaModeMenu.pump.Opacity = 1.0;
                }
                else if (estiaModeMenuStatus.Pump == EstiaModeMenuStatusEnum.PUMP_1)
                {
                    estiaModeMenu.pump.ImageSource = "pump_1";
                    estiaModeMenu.pump.Opacity = 1.0;
                }
                else if (estiaModeMenuStatus.Pump == EstiaModeMenuStatusEnum.PUMP_2)
                {
                    estiaModeMenu.pump.ImageSource = "pump_2";
                    estiaModeMenu.pump.Opacity = 1.0;
                }
                else
                {
                    // This fallback image is shown for every pump value other than the three
                    // above.
                    estiaModeMenu.pump.ImageSource = "pump_p_m_on";
                    estiaModeMenu.pump.Opacity = 0.3;
                }
            }
        }
    }
}
