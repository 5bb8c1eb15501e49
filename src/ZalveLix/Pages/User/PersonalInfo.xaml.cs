/*
 * Shows the signed-in user's profile (nickname, sex, city, education, job) as labels, then
 * switches to an editing layout and sends the edited values back with a PUT. On load it fetches
 * the profile, fills the labels and builds a province list from a city JSON cached in V.Citys.
 * Clicking a province fills a city popup from the same JSON, and clicking a city writes both the
 * city text and a "province city" string into txtCity.Tag, which is what gets saved as addr.
 * Personal must be loaded before LoadData or btnOk_Click run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ZalveLix.Controls;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.WindowViews;
using Grid = System.Windows.Controls.Grid;

namespace ZalveLix.Pages.User
{
    /// <summary>
    /// PersonalInfo.xaml 的交互逻辑
    /// </summary>
    public partial class PersonalInfo : System.Windows.Controls.Page
    {
        /// <summary>
        /// Profile from the load request; LoadData reads its workAddr and btnOk_Click compares
        /// against its surfaceName, so both depend on a successful load.
        /// </summary>
        public PersonalInfoModel Personal;
        public PersonalInfo()
        {
            InitializeComponent();
            this.Loaded += PersonalInfo_Loaded;
            this.Unloaded += PersonalInfo_Unloaded;
            MouseWheel += PersonalInfo_MouseWheel;
        }

        /// <summary>
        /// Only when both popups are open, a positive Delta (wheel pushed away) scrolls the
        /// province list one line up and any other Delta one line down.
        /// </summary>
        private void PersonalInfo_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (popProvince.IsOpen && popCity.IsOpen)
            {
                if (e.Delta > 0)
                {
                    svProvinces.LineUp();
                }
                else
                {
                    svProvinces.LineDown();
                }
            }
        }

        /// <summary>
        /// Host window taken from the page tag on load; error toasts are shown over it and a
        /// successful save closes it.
        /// </summary>
        public Window ParentWindow { get; set; }

        private void PersonalInfo_Unloaded(object sender, RoutedEventArgs e)
        {
            // Hides the shared loading indicator whenever the page is unloaded.
            VLoding.Loading(false);
        }

        private async void PersonalInfo_Loaded(object sender, RoutedEventArgs e)
        {
            ParentWindow = (Window)UI.GetTag(this);
            // Edit stays disabled until the profile and province list are ready; a failed request
            // returns early and leaves it disabled.
            btnEdit.IsEnabled = false;
            var r = await Http.GetAsync<ApiResult<PersonalInfoModel>>(ApiUri.UserInfo, V.AuthorizationHeader);
            if (!r.IsSuccess) { VToastBox.Show(r.msg); return; }
            else
            {
                var pm = r.As();
                this.Personal = pm;
                var name = pm.surfaceName;
                if (name.IsEmail())
                {
                    // An email-style nickname is shown in its starred form; btnOk_Click repeats
                    // the same masking to tell whether the user changed it.
                    name = name.GetStarEmail();
                }
                SetLabel(lblNickname, name);
                SetLabel(lblSex, pm.sex.Trim());
                // workAddr is split on spaces: "A B" shows B, a single word shows itself, and with
                // three or more parts only the second is shown; the full string goes to
                // txtCity.Tag because that is what gets saved.
                var c = pm.workAddr.Split(' ');
                SetLabel(lblCity, c.Length == 1 ? c[0] : c[1]);
                txtCity.Tag = pm.workAddr;
                SetLabel(lblEducation, pm.education); 
                SetLabel(lblOccupation, pm.job);
            }
            LoadData();
            btnEdit.IsEnabled = true;
        }

        /// <summary>
        /// Empty text or the placeholder itself is shown as the placeholder in red (#F04646),
        /// anything else in dark grey; UpdateTxt later turns the placeholder back into an empty
        /// string through ClearPlaceholder.
        /// </summary>
        private void SetLabel(Label lbl, string text)
        {
            if (string.IsNullOrEmpty(text) || text == "待完善")
            {
                lbl.Foreground = "#F04646".Brush<SolidColorBrush>();
                lbl.Content = "待完善";
            }
            else
            {
                lbl.Foreground = "#333333".Brush<SolidColorBrush>();
                lbl.Content = text;
            }

        }



        void LoadData()
        {

            // The city JSON is parsed only once and kept in V.Citys for later loads; the resource
            // stream is read fully into bytes for Utf8JsonReader.
            if(V.Citys==null)
            {
                var sri = System.Windows.Application.GetResourceStream(V.GetResource("/Resource/城市代码.json"));
                var jr = new Utf8JsonReader(sri.Stream.AsBytes());
                V.Citys = JsonElement.ParseValue(ref jr);
            }
            
            // n is the item's index in the top-level array; it is stored with SetUrl so
            // Province_MouseLeftButtonUp can build a path such as "[3].city" into the same array.
            var n = 0;
            foreach (var item in V.Citys.Value.EnumerateArray())
            {
                var grid = new Grid();
                var lbl = new Label
                {
                    Style = this.Resources["lblIsMouseOverStyle"] as Style
                };
                var name= V.As<string>(item, "name");
                lbl.Content = name;
                grid.Children.Add(lbl);
                var img = new Label() 
                { 
                    Style = this.Resources["imgYouMouseOverStyle"] as Style 
                };
                grid.Children.Add(img);
                // A province whose name occurs anywhere in workAddr is marked with Tag "1" and
                // remembered in gridTuple so a later click can unmark it; if several names match,
                // the last one ends up in gridTuple.
                if (Personal.workAddr.Contains(name))
                {
                    img.Tag = "1";
                    lbl.Tag = "1";
                    gridTuple = (lbl, img);
                }
                grid.Style = this.Resources["lblIsMouseOverStyle3"] as Style;
                // The "P" prefix is stripped again with Substring(1) when each city is tagged with
                // its province name.
                grid.Name = "P" + name;
                grid.MouseLeftButtonUp += Province_MouseLeftButtonUp;
                // Keeps the label/marker pair on the grid so the click handler can move the
                // selection mark.
                UI.SetTag(grid, (lbl, img));
                UI.SetUrl(grid, n.ToString());
                n++;
                this.xProvinces.Children.Add(grid);
            }

            txtEducation.DataSource = V.Educations;
            txtOccupation.DataSource = V.Occupations;
        }

        /// <summary>
        /// Rebuilds the city list for the clicked province at the index stored with SetUrl, marks
        /// cities whose name appears in txtCity.Text, opens the city popup and moves the selection
        /// mark from the previous province to this one.
        /// </summary>
        private void Province_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            xCity.Children.Clear();
            var province = (Grid)sender;
            var list = V.As<List<JsonElement>>(V.Citys.Value, "[" + UI.GetUrl(province) + "].city");
            
            foreach (var item in list)
            {
                var name = V.As<string>(item, "name");
                var grid = new Grid();
                var label = new Label
                {
                    Content = name,
                    Style = this.Resources["lblIsMouseOverStyle"] as Style
                };
                // Province name without its prefix; Lbl_MouseLeftButtonDown joins it with the city
                // to form addr.
                UI.SetTag(label, province.Name.Substring(1));
                grid.Children.Add(label);

                // A substring match on the current city text decides which city gets the tick icon
                // and Tag "1".
                if (this.txtCity.Text.Contains(name))
                {
                    label.Tag = "1";
                    var img = new VIconXaml()
                    {
                        Style = this.Resources["imgYouGouMouseOverStyle"] as Style
                    };
                    grid.Children.Add(img);
                }
                grid.Style = this.Resources["lblIsMouseOverStyle3"] as Style;
                grid.Name = "C" + name;
                grid.MouseLeftButtonDown += Lbl_MouseLeftButtonDown;
                // The city click handler casts this Tag back to Popup to close it.
                grid.Tag = popCity;
                this.xCity.Children.Add(grid);
            }
            // An empty trailing row is appended after the cities and gets a margin of 10 below.
            var g = new Grid();
            var l = new Label();
            g.Children.Add(l);
            this.xCity.Children.Add(g);
            if (this.xCity.Children.Count == 0)
            {
                this.txtCity.Text = ((Label)((Grid)sender).Children[0]).Content.ToString();
                popProvince_Closed(sender, null);
            }
            else
            {
                ((Grid)this.xCity.Children[this.xCity.Children.Count - 1]).Margin = new Thickness(10);
                popCity.IsOpen = true;
            }

            // Unmarks the previously stored pair, if any, marks this province's pair with "1" and
            // stores it as the new selection.
            var tuple= ((Label, Label))UI.GetTag(province);
            if (gridTuple != null)
            {
                gridTuple.Value.Item1.Tag = "0";
                gridTuple.Value.Item2.Tag = "0";
            }
            tuple.Item1.Tag = "1";
            tuple.Item2.Tag = "1";
            gridTuple = tuple;
        }
        (Label,Label)? gridTuple;
        /// <summary>
        /// For province tag X and city Y, the city box shows Y and its Tag becomes "X Y", the same
        /// space-separated form that the load path splits and btnOk_Click sends; both popups then
        /// close.
        /// </summary>
        private void Lbl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var grid = (Grid)sender;
            var lbl = (Label)grid.Children[0];
            this.txtCity.Text = lbl.Content.ToString();
            this.txtCity.Tag = $"{UI.GetTag(lbl)} {this.txtCity.Text}";
            ((Popup)grid.Tag).IsOpen = false;
            popProvince_Closed(sender, null);
        }
        /// <summary>
        /// Serves both as the province popup's Closed handler and as a direct call after a city
        /// pick; it resets the arrow icon to the collapsed glyph.
        /// </summary>
        private void popProvince_Closed(object sender, EventArgs e)
        {
            popProvince.IsOpen = false;
            imgProvinceCmb.Icon = Application.Current.TryFindResource("icon-xiala-sanjiao");
        }
        /// <summary>
        /// The clicked icon's Tag must hold its Popup; opening the popup swaps the icon to the
        /// expanded arrow.
        /// </summary>
        private void imgCmb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var img = (VIconFont)sender;
            ((Popup)img.Tag).IsOpen = true;
            img.Icon = Application.Current.TryFindResource("icon-xiala-shouqi-sanjiao");
        }

        /// <summary>
        /// Clicking the city box highlights its border and opens the province popup through the
        /// same icon handler.
        /// </summary>
        private void imgCmb_MouseLeftButtonUp1(object sender, MouseButtonEventArgs e)
        {
            txtCity.BorderBrush = "#3666F2".Brush();
            imgCmb_MouseLeftButtonUp(this.imgProvinceCmb, e);
        }

        /// <summary>
        /// Each popup wired here needs its opener icon in Tag; closing restores the arrow and the
        /// city box's default border.
        /// </summary>
        private void pop_Closed(object sender, EventArgs e)
        {
            var popup = (Popup)sender;
            popup.IsOpen = false;
            ((VIconFont)popup.Tag).Icon = Application.Current.TryFindResource("icon-xiala-sanjiao");
            txtCity.BorderBrush = "#E9E9E9".Brush();
        }

        /// <summary>
        /// Rotates the element from angle1 to angle2 over 0.2 s; the property path resolves only if
        /// the element's RenderTransform is a RotateTransform.
        /// </summary>
        void RotateAnimation(UIElement element, double angle1, double angle2)
        {
            DoubleAnimationUsingKeyFrames kfs = new DoubleAnimationUsingKeyFrames();
            kfs.KeyFrames.Add(new LinearDoubleKeyFrame(angle1, TimeSpan.FromSeconds(.0)));
            kfs.KeyFrames.Add(new LinearDoubleKeyFrame(angle2, TimeSpan.FromSeconds(.2)));
            Storyboard storyboard = new Storyboard();
            Storyboard.SetTarget(kfs, element);
            Storyboard.SetTargetProperty(kfs, new PropertyPath("(UIElement.RenderTransform).(RotateTransform.Angle)"));
            storyboard.Children.Add(kfs);
            storyboard.Begin();
        }
        /// <summary>
        /// Enters edit mode: shows the editors, then copies the label values into them.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            spNickname.Visibility = Visibility.Visible;
            UpdateVisibility(true);
            UpdateTxt();
        }
        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // If the box still shows the masked nickname unchanged, the unmasked original is sent,
            // so an untouched starred email is not saved as stars.
            var name = Personal.surfaceName.IsEmail() ? Personal.surfaceName.GetStarEmail() : Personal.surfaceName;
            var surfaceName = name == txtNickname.Text ? Personal.surfaceName : txtNickname.Text;
            var education = txtEducation.SelectedValue == null ? "" : txtEducation.SelectedValue.ToString();
            var job = txtOccupation.SelectedValue == null ? "" : txtOccupation.SelectedValue.ToString();
            // Holds the full "province city" string from the load or from the last city pick.
            var addr = txtCity.Tag.ToString();
            // Sex is rbGirl's content when it is checked, otherwise rbMan's content.
            var body = new { surfaceName, education, job,addr, sex = rbGirl.IsChecked == true ? rbGirl.Content.ToString().Trim() : rbMan.Content.ToString().Trim() };
            var r = (await Http.PutAsync(ApiUri.UpdatePersonalInfo, body.Json(), V.AuthorizationHeader)).Json<ApiResult>();
            // A null result and a failure both show an error toast over ParentWindow; success
            // refreshes the main window's info and title, leaves edit mode and closes the host
            // window through Button_Click_4.
            if (r?.IsSuccess != true)
            {
                VToastBox.Show(ParentWindow, r?.msg ?? "", 60, 170, 2000, VToastState.Error);
            }
            else
            {
                VToastBox.ShowSuccess(r.msg);
                V.MainWindow.VM.MyInformation();
                V.MainWindow.VM.SetTitleName();
                spNickname.Visibility = Visibility.Collapsed;
                Button_Click_4(sender, e);
            }
        }
        /// <summary>
        /// true shows the editors and hides the read-only labels and Edit, false does the reverse;
        /// GetVisibility uses Hidden rather than Collapsed, so layout space is kept.
        /// </summary>
        private void UpdateVisibility(bool isVisible)
        {
            lblNickname.Visibility = GetVisibility(!isVisible);
            lblSex.Visibility = GetVisibility(!isVisible);
            lblCity.Visibility = GetVisibility(!isVisible);
            lblEducation.Visibility = GetVisibility(!isVisible);
            lblOccupation.Visibility = GetVisibility(!isVisible);
            btnEdit.Visibility = GetVisibility(!isVisible);
            qcImg.Visibility = GetVisibility(isVisible);
            btnOk.Visibility = GetVisibility(isVisible);
            txtNickname.Visibility = GetVisibility(isVisible);
            rbMan.Visibility = GetVisibility(isVisible);
            rbGirl.Visibility = GetVisibility(isVisible);
            txtCity.Visibility = GetVisibility(isVisible);
            txtEducation.Visibility=GetVisibility(isVisible);
            txtOccupation.Visibility=GetVisibility(isVisible); 
            imgProvinceCmb.Visibility =GetVisibility(isVisible);
        }
        private void UpdateTxt()
        {
            // The editors start from the label text, with the caret at the end of the nickname.
            txtNickname.Text = lblNickname.Content.ToString();
            txtNickname.SelectionStart = txtNickname.Text.Length;
            // Any label other than exactly "男", including the placeholder, selects rbGirl.
            if (lblSex.Content.ToString() == "男")
            {
                rbMan.IsChecked = true;
            }
            else
            {
                rbGirl.IsChecked = true;
            }
            // Placeholder labels become empty editor values instead of the literal placeholder
            // text.
            txtCity.Text = ClearPlaceholder(lblCity.Content.ToString());

            txtEducation.SelectedValue = ClearPlaceholder(lblEducation.Content.ToString());
            txtOccupation.SelectedValue = ClearPlaceholder(lblOccupation.Content.ToString());

            // The nickname's clear icon starts hidden until focus or typing shows it.
            ClearVisibility(this.txtNickname, false);
        }
        private Visibility GetVisibility(bool isVisible)
        {
            if (!isVisible)
            {
                return System.Windows.Visibility.Hidden;
            }
            else
            {
                return System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// An empty nickname disables OK and dims it to 0.2 opacity; any text re-enables it at full
        /// opacity.
        /// </summary>
        private void txtNickname_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtNickname.Text.Length == 0)
            {
                btnOk.IsEnabled = false;
                btnOk.Opacity = 0.2;
            }
            else
            {
                btnOk.IsEnabled = true;
                btnOk.Opacity = 1;
            }

            ClearVisibility(this.txtNickname, true);
        }
        /// <summary>
        /// If the clear icon's Tag is a TextBox, that box is emptied; focus returns to the nickname
        /// box in either case.
        /// </summary>
        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            var img = (VIconFont)sender;
            if (img.Tag is System.Windows.Controls.TextBox)
            {
                ((System.Windows.Controls.TextBox)img.Tag).Text = "";
            }
            txtNickname.Focus();
        }

        /// <summary>
        /// sender.Tag must be the VIconFont clear icon, which shows only for a TextBox with text
        /// when Vis is true; for example "abc" with Vis true shows it, while empty text, Vis false
        /// or a non-TextBox control hide it.
        /// </summary>
        private void ClearVisibility(System.Windows.Controls.Control sender, bool Vis)
        {
            int len = 0;

            if (sender is System.Windows.Controls.TextBox)
            {
                len = ((System.Windows.Controls.TextBox)sender).Text.Length;
            }
            VIconFont img = (VIconFont)sender.Tag;
            if (len > 0 && Vis)
            {
                img.Visibility = Visibility.Visible;
            }
            else
            {
                img.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Leaves edit mode and closes the host window; a successful save also ends here.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            UpdateVisibility(false);
            ParentWindow?.Close();
        }

        private void txtNickname_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtNickname, true);
        }

        private void txtNickname_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtNickname, false);
        }

        /// <summary>
        /// Replaces the box's inlines with the selected item as one dark-grey run at size 12.
        /// </summary>
        private void txtOccupation_Selected(object sender, VComboBoxSelectedArgs e)
        {
            txtOccupation.Inlines.Clear();
            txtOccupation.Inlines.Add(new Run(txtOccupation.SelectedItem.ToString()) { Foreground = "#333333".Brush(), FontSize = 12 });
        }

        /// <summary>
        /// Same display rule as the occupation box: one dark-grey run at size 12.
        /// </summary>
        private void txtEducation_Selected(object sender, VComboBoxSelectedArgs e)
        {
            txtEducation.Inlines.Clear();
            txtEducation.Inlines.Add(new Run(txtEducation.SelectedItem.ToString()) { Foreground = "#333333".Brush(), FontSize = 12 });
        }

        /// <summary>
        /// Maps the placeholder text to an empty string; every other value, including null, is
        /// returned unchanged.
        /// </summary>
        internal static string ClearPlaceholder(string t)
        {
            if (t == "待完善")
                return "";
            return t;
        }
    }
}
