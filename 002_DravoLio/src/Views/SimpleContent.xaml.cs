/*
 * Code-behind that sizes docking containers from the screen work area: 20% and 40% of its width,
 * and half its height minus 151 pixels.
 */
using System.Windows.Controls;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using DravoLio.Models;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace DravoLio.Views
{
    /// <summary>
    /// SimpleContent.xaml 的交互逻辑
    /// </summary>
    public partial class SimpleContent : UserControl
    {
        public SimpleContent()
        {
            InitializeComponent();

            var width = SystemParameters.WorkArea.Width;

            // A 1920-wide work area gives 384 and 768; the int casts drop fractions.
            var leftWidth = (int)(width * 0.2);
            var middleWidth = (int)(width * 0.4);

            LeftContainer.SetValue(DockingPanel.InitialSizeProperty, new Size(leftWidth, 200));
            CenterRightContainer.SetValue(DockingPanel.InitialSizeProperty, new Size(middleWidth, 200));

            // A 1040-high work area gives (1040-151)*0.5 = 444.5, then 444.
            var height = (SystemParameters.WorkArea.Height - 151) * 0.5;
            var topHeight = (int) height;

            CenterLeftContainer_Top.SetValue(DockingPanel.InitialSizeProperty, new Size(200, topHeight));
        }
    }
}
