/*
 * Displays an installing message with a looping progress animation, in which ShowRect slides
 * across MainGrid and shrinks to zero width near the end of each pass. The message comes from
 * localized resources at construction. ExecuteAnimation starts the loop and StopAnimation halts
 * it, and both use the single storyboard held in SbMain.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MitaTo.Properties;

namespace MitaTo
{
     public partial class PlugInsUpdate_Installing : UserControl
     {
          private Storyboard SbMain = new Storyboard();

          public PlugInsUpdate_Installing()
          {
               InitializeComponent();
               StrInstallingTip = Properties.Resources.ResourceManager.GetString("PlugInsUpdate_InstallingTip", CultureInfo.CurrentCulture);
          }

          public void ExecuteAnimation()
          {
               // A fresh TranslateTransform gives the "(0).(1)" path below a TranslateTransform.X
               // to animate, whatever transform the element had before.
               ShowRect.RenderTransform = new TranslateTransform();
               var slideAnimation = new DoubleAnimation(0, MainGrid.Width, new Duration(TimeSpan.FromSeconds(2)))
               {
               };
               // Starts from the width ShowRect has when ExecuteAnimation is called. It begins at
               // 1.3 s and lasts 0.7 s, so it ends at 2 s together with the slide, and the
               // rectangle narrows while it is still moving during the last 0.7 s of each 2 s
               // cycle.
               var shrinkAnimation = new DoubleAnimation(ShowRect.Width, 0, new Duration(TimeSpan.FromSeconds(0.7)))
               {
                    BeginTime = TimeSpan.FromSeconds(1.3)
               };
               Storyboard.SetTarget(slideAnimation, ShowRect);
               Storyboard.SetTargetProperty(slideAnimation,
                    new PropertyPath("(0).(1)",
                         UIElement.RenderTransformProperty, TranslateTransform.XProperty));
               Storyboard.SetTarget(shrinkAnimation, ShowRect);
               Storyboard.SetTargetProperty(shrinkAnimation,
                    new PropertyPath(WidthProperty));
               SbMain.RepeatBehavior = RepeatBehavior.Forever;
               // Clearing first keeps repeated ExecuteAnimation calls from stacking duplicate
               // animations in the shared storyboard.
               SbMain.Children.Clear();
               SbMain.Children.Add(slideAnimation);
               SbMain.Children.Add(shrinkAnimation);
               SbMain.Begin();
          }

          public void StopAnimation()
          {
               SbMain.Stop();
          }

          //用户扩展依赖项属性：插件SDK安装提示
          public string StrInstallingTip
          {
               get { return (string) GetValue(StrInstallingTipProperty); }
               set { SetValue(StrInstallingTipProperty, value); }
          }

          #region 用户扩展依赖项属性

          public static readonly DependencyProperty StrInstallingTipProperty = DependencyProperty.Register(
               "StrInstallingTip", typeof (string), typeof (PlugInsUpdate_Installing), new PropertyMetadata(string.Empty));

          #endregion
     }
}
