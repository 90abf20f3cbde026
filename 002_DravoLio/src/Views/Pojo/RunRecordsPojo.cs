/*
 * Row models for run records. RunRecordsPlotPojo names a plot with an id and time strings.
 * RunRecordsDataPojo holds one record's values along with its plots and child records, and
 * PsnRunRecordsPojo holds rows as dictionaries. Records can form a tree through Children, with
 * selection, root number, row index and a space count stored alongside each one. All record values
 * are kept as strings, so any parsing or formatting is left to callers.
 */
using System.Collections.Generic;
using System.Windows.Documents;

namespace DravoLio.Views.Pojo
{
    public class RunRecordsPlotPojo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string CreateTime { get; set; }
        public string ModifyTime { get; set; }
    }

    public class RunRecordsDataPojo
    {
        public RunRecordsDataPojo()
        {
            // Plots always starts empty, while Children stays null until assigned, so code walking
            // the tree must allow for a null Children.
            Plots = new List<RunRecordsPlotPojo>();
        }

        public bool IsSelected { get; set; }

        public List<RunRecordsPlotPojo> Plots { get; set; }

        /// <summary>
        /// A flag stored separately from Plots; nothing here keeps it in step with the plot list.
        /// </summary>
        public bool HasPlotFlag { get; set; }

        public int RootNumber { get; set; }

        public List<RunRecordsDataPojo> Children { get; set; }

        public int RowIndex { get; set; }
        public int SapceCount { get; set; }
        public string NoId { get; set; }
        public string Name { get; set; }
        public string BaseOn { get; set; }
        public string NoObs { get; set; }
        public string Mod { get; set; }
        public string Description { get; set; }
        public string Method { get; set; }
        public string Dataset { get; set; }
        public string IDAndObs { get; set; }
        public string Ofv { get; set; }
        public string Dofv { get; set; }
        public string S { get; set; }
        public string B { get; set; }
        public string C { get; set; }
        public string Sig { get; set; }
        public string Notes { get; set; }
        public string AbsPath { get; set; }
        public string RelPath { get; set; }
        public string Boundry { get; set; }
        public string Aic { get; set; }
        public string Bic { get; set; }
        public string ModelAbsPath { get; set; }
        public string PsnXmlAbsPath { get; set; }
        public string PsnXmlRelPath { get; set; }
    }

    public class PsnRunRecordsPojo
    {
        public PsnRunRecordsPojo()
        {
            // Each row is a dictionary from string keys to string values, and the collection
            // starts empty.
            RowDatas = new System.Collections.ObjectModel.ObservableCollection<Dictionary<string, string>>();
        }
        public System.Collections.ObjectModel.ObservableCollection<Dictionary<string, string>> RowDatas { get; set; }
    }
}
