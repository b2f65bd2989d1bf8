/*
 * Code-behind for a settings panel. Each Set... input re-enables its matching Btn... button when
 * it gets keyboard focus, and clicking that button disables it again. The priority combo box sends
 * a mode value through MainWindow.mode_send with the first argument 30 whenever its selection
 * changes, except on the first change. Selecting index 2 needs a ModifyLogin dialog first, and if
 * the dialog is refused, the index saved when the drop-down opened is restored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrateVan.ucControl
{
    /// <summary>
    /// UCControl.xaml 的交互逻辑
    /// </summary>
    public partial class ucControl : UserControl
    {
        public ucControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This handler only changes IsEnabled; the button stays disabled until SetP gets focus
        /// again. The other button pairs below follow the same pattern.
        /// </summary>
        private void BtnP_Click(object sender, RoutedEventArgs e)
        {
            BtnP.IsEnabled = false;
        }
        private void SetP_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            BtnP.IsEnabled = true;
        }

        private void SetF_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            BtnF.IsEnabled = true;
        }

        private void BtnF_Click(object sender, RoutedEventArgs e)
        {
            BtnF.IsEnabled = false;
        }

        private void BtnW_Click(object sender, RoutedEventArgs e)
        {
            BtnW.IsEnabled = false;
        }

        private void SetW_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            BtnW.IsEnabled = true;
        }

        private void BtnDefF_Click(object sender, RoutedEventArgs e)
        {
            BtnDefF.IsEnabled = false;
        }

        private void BtnDefW_Click(object sender, RoutedEventArgs e)
        {
            BtnDefW.IsEnabled = false;
        }

        private void BtnDefS_Click(object sender, RoutedEventArgs e)
        {
            BtnDefS.IsEnabled = false;
        }

        private void BtnDefP_Click(object sender, RoutedEventArgs e)
        {
            BtnDefP.IsEnabled = false;
        }

        private void BtnDefR_Click(object sender, RoutedEventArgs e)
        {
            BtnDefR.IsEnabled = false;
        }

        private void SetDefF_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            BtnDefF.IsEnabled = true;
        }

        private void SetDefW_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            BtnDefW.IsEnabled = true;
        }

        private void SetDefS_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            BtnDefS.IsEnabled = true;
        }

        private void SetDefP_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            BtnDefP.IsEnabled = true;
        }

        private void SetDefR_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            BtnDefR.IsEnabled = true;
        }

        /// <summary>
        /// firstLoad makes the first SelectionChanged do nothing and send no mode. ffirstLoad lets
        /// the second change through without the ModifyLogin check, so the first two changes can
        /// reach index 2 without a login.
        /// </summary>
        bool firstLoad = false;
        bool ffirstLoad = false;

        private void PriorityComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (firstLoad)
            {
                if (ffirstLoad)
                {
                    // Index 2 requires ModifyLogin's result to be true. Otherwise comboIndex is
                    // restored, which raises SelectionChanged again, so this handler re-enters and
                    // sends the mode for the restored index.
                    if (PriorityComboBox.SelectedIndex == 2)
                    {
                        ModifyLogin vr = new ModifyLogin();
                        vr.Owner = Application.Current.MainWindow;
                        vr.ShowDialog();
                        if (!vr.result)
                        {
                            PriorityComboBox.SelectedIndex = comboIndex;
                            return;
                        }
                    }
                }
                else
                {
                    ffirstLoad = true;
                }
                // Indexes 0 to 2 map to SystemModel values cast to ushort. Any other index,
                // including -1 when nothing is selected, returns without sending and leaves
                // comboIndex as it was.
                switch (PriorityComboBox.SelectedIndex)
                {
                    case 0://客户

                        MainWindow.mode_send.SendData(30, (ushort)SystemModel.General);

                        break;
                    case 1://出厂
                        MainWindow.mode_send.SendData(30, (ushort)SystemModel.FactoryCheck);

                        break;
                    case 2://工程师
                        MainWindow.mode_send.SendData(30, (ushort)SystemModel.Engineer);
                        break;
                    default:
                        return;
                }
                comboIndex = PriorityComboBox.SelectedIndex;
            }
            else
            {
                firstLoad = true;
            }
        }

        /// <summary>
        /// Index to restore when the login is refused. It is -1 until the drop-down opens or a mode
        /// has been sent.
        /// </summary>
        int comboIndex = -1;
        /// <summary>
        /// Saving the index when the drop-down opens gives the rollback target before the user
        /// picks a new entry.
        /// </summary>
        private void PriorityComboBox_DropDownOpened(object sender, EventArgs e)
        {
            comboIndex = PriorityComboBox.SelectedIndex;
        }
    }

}
