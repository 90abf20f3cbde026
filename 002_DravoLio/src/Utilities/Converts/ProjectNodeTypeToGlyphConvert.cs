/*
 * Turns a project tree node type into a one-character icon glyph for WPF binding. Convert picks a
 * hex code string for each node type, with several types sharing one code, and then parses that
 * string into a single char. Other values give an empty string, and converting back is not
 * supported.
 */
using DravoLio.Views.Pojo.ProjectExplorer;
using System;
using System.Globalization;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    public class ProjectNodeTypeToGlyphConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string glyph = string.Empty;
            // A null value, a value that is not a ProjectNodeType, or a node type with no case
            // below leaves glyph empty.
            if (value is ProjectPojo.ProjectNodeType)
            {
                ProjectPojo.ProjectNodeType projectNodeType = (ProjectPojo.ProjectNodeType)value;
                switch (projectNodeType)
                {
                    case ProjectPojo.ProjectNodeType.Datas:
                        glyph = "xf0ce";
                        break;
                    case ProjectPojo.ProjectNodeType.Dataset:
                    case ProjectPojo.ProjectNodeType.Extdata:
                        glyph = "xe99a";
                        break;
                    case ProjectPojo.ProjectNodeType.Workflows:
                        glyph = "xf0ae";
                        break;
                    case ProjectPojo.ProjectNodeType.Workflow:
                    case ProjectPojo.ProjectNodeType.ExtWorkflow:
                        glyph = "xf0e8";
                        break;
                    case ProjectPojo.ProjectNodeType.Result:
                        glyph = "xe912";
                        break;
                    case ProjectPojo.ProjectNodeType.Asset:
                        glyph = "xe8bb";
                        break;
                }
            }
            // Returning here keeps the Substring call below from throwing on the empty string.
            if (string.IsNullOrEmpty(glyph))
            {
                return glyph;
            }
            // Skips the leading x and reads the next four characters as hex: for "xf0ce", "f0ce"
            // parses to 0xF0CE, which is cast to that single UTF-16 char.
            char hexChar = (char)int.Parse(glyph.Substring(1, 4), NumberStyles.HexNumber);
            return hexChar.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
