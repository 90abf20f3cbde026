/*
 * Supplies the sample project types CA, NCA and NONMEM as Option items, each with an icon glyph
 * and a translated title.
 */
using System;
using System.Collections.ObjectModel;
using DravoLio.Views.Pojo;
using NLog;
using Translation = NGettext.Wpf.Translation;

namespace DravoLio.Services.Logics
{
    public class SampleProjectService : ISampleProjectService
    {
        #region property

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region constructor

        public SampleProjectService()
        {
        }

        #endregion

        #region public interface

        /// <summary>
        /// Any exception is logged and swallowed. Because the collection is created first, a later
        /// failure returns the items added so far; null is returned only if creating the collection
        /// itself fails.
        /// </summary>
        public ObservableCollection<Option> InitSampleList()
        {
            ObservableCollection<Option> result = null;
            try
            {
                result = new ObservableCollection<Option>();

                #region 初始化选项

                const char caFontChar = '\ue600';
                const char ncaFontChar = '\ue670';
                const char nonmemFontChar = '\ue675';
                // Here Name carries the short code and CustomTitle the translated label, which is
                // the reverse of how GlobalOptionsService fills these properties.
                result.Add(CreateOptionItem("CA", caFontChar.ToString(), Translation._("房室模型 (CA)")));
                result.Add(CreateOptionItem("NCA", ncaFontChar.ToString(), Translation._("非房室分析 (NCA)")));
                result.Add(CreateOptionItem("NONMEM", nonmemFontChar.ToString(), Translation._("群体药动学 (CA)")));
            #endregion
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }
            return result;
        }

        #endregion

        #region operation


        private Option CreateOptionItem(string name, string iconString, string customTitle)
        {
            return new Option {CustomTitle = customTitle, Name = name, ImagePath = iconString};
        }

        #endregion
    }
}
