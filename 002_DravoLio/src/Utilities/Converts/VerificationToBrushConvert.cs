/*
 * Picks the foreground brush for a project tree node from two bound values: the node and its
 * selected flag. For a workflow node, or for a result under a workflow either directly or through
 * a Results node, it compares the workflow's Verification with its Results' Verification.
 * Differing non-empty values give the validation brush, which wins over selection. Otherwise
 * selected nodes get the selected brush and the rest get the default.
 */
using DravoLio.Views.Pojo.ProjectExplorer;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using static Telerik.Windows.Controls.VisualStudio2013Palette;

namespace DravoLio.Utilities.Converts
{
    public class VerificationToBrushConvert : IMultiValueConverter
    {
        /// <summary>
        /// The brushes are built once and shared by every conversion.
        /// </summary>
        private static SolidColorBrush validateFailColor = new SolidColorBrush(Palette.ValidationColor);
        private static SolidColorBrush defaultForegroundColor = new SolidColorBrush(Palette.DefaultForegroundColor);
        private static SolidColorBrush selectedForegroundColor = new SolidColorBrush(Palette.SelectedColor);

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string verification = "";
            string refverification = "";
            bool isSelected = false;
            // Any other input shape leaves both strings empty and isSelected false, so the default
            // brush is returned.
            if (values.Length == 2 && values[0] is ProjectPojo && values[1] is bool)
            {
                ProjectPojo project = (ProjectPojo)values[0];
                isSelected = (bool)values[1];
                WorkflowPojo workflow = null;
                switch (project.NodeType)
                {
                    case ProjectPojo.ProjectNodeType.Workflow:
                        // The cast throws at runtime if the node is not really a WorkflowPojo.
                        workflow = (WorkflowPojo)project;
                        break;
                    case ProjectPojo.ProjectNodeType.Result:
                        {
                            // The two checks are independent: a result directly under a workflow
                            // takes its parent, and a result under a Results node inside a
                            // workflow takes its grandparent.
                            if (project.Parent.NodeType == ProjectPojo.ProjectNodeType.Workflow)
                                workflow = (WorkflowPojo)project.Parent;
                            if (project.Parent.NodeType == ProjectPojo.ProjectNodeType.Results && project.Parent.Parent.NodeType == ProjectPojo.ProjectNodeType.Workflow)
                                workflow = (WorkflowPojo)project.Parent.Parent;
                        }
                        break;
                }
                if (workflow != null && workflow.NodeType == ProjectPojo.ProjectNodeType.Workflow)
                {
                    verification = workflow.Verification;
                    refverification = workflow.Results.Verification;
                }
            }
            // Both values must be non-empty, so a workflow missing either one is never flagged.
            // For example, "a" against "b" gives the validation brush even when the node is
            // selected.
            if (!string.IsNullOrEmpty(verification) && !string.IsNullOrEmpty(refverification) && verification != refverification)
            {
                return validateFailColor;
            }
            else if (isSelected)
            {
                return selectedForegroundColor;
            }
            return defaultForegroundColor;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
