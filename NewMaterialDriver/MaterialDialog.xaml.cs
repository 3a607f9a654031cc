/*
 * Lets the user edit a material's name, details and crack band value, binding the window to itself
 * and raising PropertyChanged on each property set so the XAML bindings refresh. The constructor
 * fills the properties from the logic's current wrapper, or with empty and zero values when there
 * is none, and keeps copies as originals. On OK, PerformMaterialChange compares the edits against
 * those originals. If anything changed, it builds a new AtenaWrapper and passes it to the logic.
 * The dialog closes only when that method returns true.
 */
using System.ComponentModel;

using System.Windows.Controls;

namespace NewMaterialDriver
{
    /// <summary>
    /// Interaction logic for MaterialDialog.xaml
    /// </summary>
    public partial class MaterialDialog : System.Windows.Window, INotifyPropertyChanged
    {
        private MainWindow window;
        private ApplicationLogic logic;
        private string materialName;
        private string materialDetails;
        private string originalMaterialName;
        private string originalMaterialDetails;
        private double crackBandValue;
        private double originalCrackBandValue;

        public string MaterialName
        {
            get { return materialName; }
            set
            {
                materialName = value;
                OnPropertyChanged("MaterialName");
            }
        }

        public string MaterialDetails
        {
            get { return materialDetails; }
            set
            {
                materialDetails = value;
                OnPropertyChanged("MaterialDetails");
            }
        }

        public double CrackBandValue
        {
            get { return crackBandValue; }
            set
            {
                crackBandValue = value;
                OnPropertyChanged("CrackBandValue");
            }
        }
        
        public MaterialDialog(MainWindow window)
        {
            InitializeComponent();
            this.DataContext = this;
            this.window = window;
            this.logic = this.window.Logic;

            AtenaWrapper wrapper = this.logic.Wrapper;
            if (wrapper != null)
            {
                MaterialName = wrapper.MaterialName;
                MaterialDetails = wrapper.MaterialDetails;
                CrackBandValue = wrapper.CrackBandValue;
            }
            else
            {
                MaterialName = "";
                MaterialDetails = "";
                CrackBandValue = 0;
            }

            // The snapshot is taken after the properties are set, so it matches what the user
            // first sees.
            originalMaterialDetails = materialDetails;
            originalMaterialName = materialName;
            originalCrackBandValue = crackBandValue;
            // The checkbox starts checked only for a positive value, so a stored 0 shows it
            // unchecked.
            CrackBandCB.IsChecked = originalCrackBandValue > 0;
        }

        /// <summary>
        /// Returns true when nothing changed or a new wrapper was installed. Returns false on an
        /// empty name or a creation status other than "OK", which keeps the dialog open. Toggling
        /// only the checkbox still counts as a change.
        /// </summary>
        private bool PerformMaterialChange()
        {
            // nothing changed
            if (materialName == originalMaterialName && 
                materialDetails == originalMaterialDetails && 
                crackBandValue == originalCrackBandValue &&
                CrackBandCB.IsChecked.Value == originalCrackBandValue > 0)
            {
                return true;
            }
            else
            {
                if (materialName != "")
                {
                    AtenaWrapper newWrapper = new AtenaWrapper(logic);

                    string status = newWrapper.CreateAtenaMaterial(materialName, materialDetails);
                    if (status != "OK")
                    {
                        window.ShowError("Failure creating your specified material\n\n:" + status);
                        return false;
                    }
                    else
                    {
                        if (this.CrackBandCB.IsChecked.Value)
                        {
                            // The new wrapper gets a crack band value only when the box is
                            // checked.
                            newWrapper.SetCrackBandValue(crackBandValue);
                        }

                        // The wrapper is replaced only after creation succeeds, so a failed
                        // attempt leaves the previous wrapper in place.
                        logic.SetWrapper(newWrapper);
                    }
                    return true;
                }
                else
                {
                    window.ShowWarning("Material name is empty!");
                    return false;
                }
            }
        }

        private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text whenever
            // MainWindow.IsTextNotNumbersOnly returns true for it.
            e.Handled = MainWindow.IsTextNotNumbersOnly(e.Text);
        }


        private void OKButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (PerformMaterialChange())
            {
                // Setting DialogResult closes a window shown with ShowDialog and reports success
                // to the caller.
                DialogResult = true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The null-conditional call makes raising the event with no subscribers a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

    }
    

}
