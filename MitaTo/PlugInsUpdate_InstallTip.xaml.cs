/*
 * Shows the plug-in update prompt with an install button and a cancel button, and fills its three
 * text properties from localized resources when it is built. At construction it takes the
 * currently selected plug-in panel model from ApplcationClass as its target, and both buttons act
 * on that target. Setting TipType afterwards decides whether cancel is offered and where the
 * buttons sit. Install sets the shared ApplcationClass.IsUpdatingPlug flag and hands the matching
 * version model to UpdateManager's plug-in worker. Cancel marks the target as having declined the
 * update.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using SoltaVo.Windows.Framework.Log4Net;
using MitaTo.Business;
using MitaTo.UpdateVersion;
using MitaTo.Properties;

namespace MitaTo
{
     public partial class PlugInsUpdate_InstallTip : UserControl
     {
          public PlugInsUpdate_InstallTip()
          {
               InitializeComponent();
               // The strings are looked up once, with the culture that is current at construction,
               // so a later culture change does not refresh them.
               InitializeResouce();
               // Holds the selection as it is at construction, and a later change of
               // ApplcationClass.PlugInPanelModelCurrentSelected does not reach this control
               // unless TargetPlugInPanelModel is set again. It may be null, which the install
               // handler allows for.
               TargetPlugInPanelModel = ApplcationClass.PlugInPanelModelCurrentSelected;
          }

          private PlugInPanelModel targetPlugInPanelModel;

          public PlugInPanelModel TargetPlugInPanelModel
          {
               get { return targetPlugInPanelModel; }
               set { targetPlugInPanelModel = value; }
          }

          private void InitializeResouce()
          {
               // ResourceManager.GetString returns null for a missing key, and that null would
               // replace the string.Empty default of the dependency property.
               StrIntallTip = Properties.Resources.ResourceManager.GetString("PlugInsUpdateTip_InstallTip", CultureInfo.CurrentCulture);
               StrButtonInstall = Properties.Resources.ResourceManager.GetString("PlugInsUpdateTip_InstallButtonTip", CultureInfo.CurrentCulture);
               StrButtonCancel = Properties.Resources.ResourceManager.GetString("PlugInsUpdateTip_InstallCancelButtonTip", CultureInfo.CurrentCulture);
          }

          //用户扩展依赖项属性：插件安装提示
          public static readonly DependencyProperty StrIntallTipProperty = DependencyProperty.Register(
               "StrIntallTip", typeof(string), typeof(PlugInsUpdate_InstallTip),
               new PropertyMetadata(string.Empty));
          public string StrIntallTip
          {
               get { return (string)GetValue(StrIntallTipProperty); }
               set { SetValue(StrIntallTipProperty, value); }
          }

          //用户扩展依赖项属性：更新按钮提示
          public static readonly DependencyProperty StrButtonInstallProperty = DependencyProperty.Register(
               "StrButtonInstall", typeof(string), typeof(PlugInsUpdate_InstallTip), new PropertyMetadata(string.Empty));

          public string StrButtonInstall
          {
               get { return (string)GetValue(StrButtonInstallProperty); }
               set { SetValue(StrButtonInstallProperty, value); }
          }

          //用户扩展依赖项属性：取消更新提示
          public static readonly DependencyProperty StrButtonCancelProperty = DependencyProperty.Register(
               "StrButtonCancel", typeof(string), typeof(PlugInsUpdate_InstallTip),
               new PropertyMetadata(string.Empty));

          public string StrButtonCancel
          {
               get { return (string)GetValue(StrButtonCancelProperty); }
               set { SetValue(StrButtonCancelProperty, value); }
          }

          private void BtnInstall_ButtonClick(object sender, EventArgs e)
          {
               // Marks a plug-in update as in progress before the previous plug-in is closed and
               // the install starts; cleared again when no install can start.
               ApplcationClass.IsUpdatingPlug = true;
               if (null != TargetPlugInPanelModel)
               {
                   // The previously selected plug-in is closed only when IsExecuteWork reports it
                   // idle. A busy one is left open and the install still goes ahead.
                   if (null != ApplcationClass.LastSelectedPlugin && !MainWindowControl.Instance.IsExecuteWork(ApplcationClass.LastSelectedPlugin)) MainWindowControl.Instance.ClosePlugin(ApplcationClass.LastSelectedPlugin);
                    // Maps the panel's plug-in info to the version model that the update worker
                    // installs. A null result means no installable version was found, so the flag
                    // set above is cleared.
                    var pluginModel = UpdateManager.Instance.FindPluginVersionModelByPluginInfo(TargetPlugInPanelModel.TargetPluginInfo);
                    if (null != pluginModel)
                    {
                         // On this path the flag stays set, because this method never clears it
                         // once an install has been handed over.
                         UpdateManager.Instance.PluginUpdateWorker.InstallVersion(pluginModel);
                    }
                    else
                    {
                         LogHelper.LogInstance.Error("PlugInsUpdate_InstallTip.BtnInstall_ButtonClick  < UpdateManager.Instance.FindPluginVersionModelByPluginInfo> Result is null");
                         ApplcationClass.IsUpdatingPlug = false;
                    }
               }
               else
               {
                    ApplcationClass.IsUpdatingPlug = false;
               }
          }

          private TypeItems.PlugInsUpdateType tipType;

          /// <summary>
          /// Force and InstallFirst give the same layout: cancel is hidden, keeping its layout
          /// space since Hidden is not Collapsed, and install is centred. Recommend shows both
          /// buttons, with cancel on the left and install on the right. Any other value is stored
          /// but leaves the buttons unchanged. The setter touches the named buttons directly, so
          /// InitializeComponent must already have run.
          /// </summary>
          public TypeItems.PlugInsUpdateType TipType
          {
               get { return tipType; }
               set
               {
                    tipType = value;
                    switch (value)
                    {
                         case TypeItems.PlugInsUpdateType.Force:
                              {
                                   BtnCancel.Visibility = Visibility.Hidden;
                                   BtnInstall.HorizontalAlignment = HorizontalAlignment.Center;
                              }
                              break;
                         case TypeItems.PlugInsUpdateType.Recommend:
                              {
                                   BtnCancel.Visibility = Visibility.Visible;
                                   BtnCancel.HorizontalAlignment = HorizontalAlignment.Left;
                                   BtnInstall.HorizontalAlignment = HorizontalAlignment.Right;
                              }
                              break;
                         case TypeItems.PlugInsUpdateType.InstallFirst:
                              {
                                   BtnCancel.Visibility = Visibility.Hidden;
                                   BtnInstall.HorizontalAlignment = HorizontalAlignment.Center;
                              }
                              break;
                    }
               }
          }

          /// <summary>
          /// The new-version flag is cleared before AddFreamElementToUI runs, and IsCancelUpdate is
          /// set only after it returns.
          /// </summary>
          private void BtnCancel_ButtonClick(object sender, EventArgs e)
          {
               // TargetPlugInPanelModel must be non-null here; it is not checked.
               TargetPlugInPanelModel.IsHasNewViserion = false;
               //改变界面样式
               ApplcationClass.AddFreamElementToUI();
               //插件更新已经取消
               TargetPlugInPanelModel.IsCancelUpdate = true;
          }
     }
}
