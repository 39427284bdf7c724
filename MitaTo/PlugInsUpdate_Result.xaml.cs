/*
 * Shows the outcome of a plug-in update, with a message, a button caption and a success or failure
 * image. Assigning UCResultType chooses localized strings from the resources and switches the
 * images. Clicking the button writes the outcome into the panel model captured at construction,
 * then calls ApplcationClass.AddFreamElementToUI.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace MitaTo
{
    public partial class PlugInsUpdate_Result : UserControl
    {
        #region Members

        /// <summary>
        /// Both dependency properties default to an empty string, so text bound to them stays blank
        /// until UCResultType is given a handled value.
        /// </summary>
        public static readonly DependencyProperty StrResultTipProperty =
         DependencyProperty.Register("StrResultTip", typeof(string), typeof(PlugInsUpdate_Result), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty StrButtonTitleProperty =
         DependencyProperty.Register("StrButtonTitle", typeof(string), typeof(PlugInsUpdate_Result), new PropertyMetadata(string.Empty));

        #endregion

        #region Constructors

        public PlugInsUpdate_Result()
        {
            InitializeComponent(); 
            // This is the model selected when the control is built; later changes to the current
            // selection do not reach this control.
            TargetPlugInPanelModel = ApplcationClass.PlugInPanelModelCurrentSelected;
        }

        #endregion
         
        #region Properites
        private PlugInPanelModel _targetPlugInPanelModel;
        public PlugInPanelModel TargetPlugInPanelModel
        {
            get { return _targetPlugInPanelModel; }
            set { _targetPlugInPanelModel = value; }
        }

        /// <summary>
        /// Other is the default, and neither the setter nor the click handler acts on it.
        /// </summary>
        private ResultType uCResultType = ResultType.Other;
        public ResultType UCResultType
        {
            get
            {
                return uCResultType;
            }
            // The setter touches ImageSuc and ImageFail, which exist only after
            // InitializeComponent, so assign it after construction. Assigning Other stores the
            // value but keeps the earlier text and image state.
            set
            {
                uCResultType = value;
                switch (value)
                {
                    case ResultType.Success:
                        StrResultTip = Properties.Resources.ResourceManager.GetString("PlugInsUpdateTip_UpdateResult_Suc", CultureInfo.CurrentCulture);
                        StrButtonTitle = Properties.Resources.ResourceManager.GetString("PlugInsUpdateTip_UpdateResult_ButtonTitle", CultureInfo.CurrentCulture);
                        ImageSuc.Visibility = Visibility.Visible;
                        ImageFail.Visibility = Visibility.Collapsed;
                        break;
                    case ResultType.Fail:
                        StrResultTip = Properties.Resources.ResourceManager.GetString("PlugInsUpdateTip_UpdateResult_Fail", CultureInfo.CurrentCulture);
                        StrButtonTitle = Properties.Resources.ResourceManager.GetString("PlugInsUpdateTip_UpdateResult_ButtonTitle", CultureInfo.CurrentCulture);
                        ImageSuc.Visibility = Visibility.Collapsed;
                        ImageFail.Visibility = Visibility.Visible;
                        break;
                    // A lack of disk space shows the failure image and the same caption as the
                    // other cases, but the click handler does not change the model for it.
                    case ResultType.NotEnoughDesk:
                        StrResultTip = Properties.Resources.ResourceManager.GetString("PlugInsUpdateTip_UpdateResult_NotEnoughDisk", CultureInfo.CurrentCulture);
                        StrButtonTitle = Properties.Resources.ResourceManager.GetString("PlugInsUpdateTip_UpdateResult_ButtonTitle", CultureInfo.CurrentCulture);
                        ImageSuc.Visibility = Visibility.Collapsed;
                        ImageFail.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        #endregion
         

        #region Menthods

        /// <summary>
        /// For Success the model becomes installed with no pending new version. For Fail it becomes
        /// not installed with no pending new version. For NotEnoughDesk and Other the model is left
        /// as it is, while AddFreamElementToUI still runs in every case.
        /// </summary>
        private void ButtonEx_Common_ButtonClick(object sender, EventArgs e)
        {
            switch (UCResultType)
            {
                case ResultType.Success:
                    TargetPlugInPanelModel.IsHasNewViserion = false;
                    TargetPlugInPanelModel.IsInstall = true;
                    break;
                case ResultType.Fail:
                    TargetPlugInPanelModel.IsHasNewViserion = false;
                    TargetPlugInPanelModel.IsInstall = false;
                    break;
            }
                ApplcationClass.AddFreamElementToUI();
       
        }

        /// <summary>
        /// WPF bindings call GetValue and SetValue directly, so logic added to these accessors
        /// would not run for bound updates.
        /// </summary>
        public string StrResultTip
        {
            get { return (string)GetValue(StrResultTipProperty); }
            set { SetValue(StrResultTipProperty, value); }
        }

        public string StrButtonTitle
        {
            get { return (string)GetValue(StrButtonTitleProperty); }
            set { SetValue(StrButtonTitleProperty, value); }
        }
        #endregion
        public enum ResultType
        {
            Success,
            Fail,
            NotEnoughDesk,
            Other
        }
    }
}
