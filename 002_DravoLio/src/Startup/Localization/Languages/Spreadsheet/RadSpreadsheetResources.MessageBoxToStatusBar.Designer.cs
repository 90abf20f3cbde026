namespace DravoLio.Startup.Localization.Languages.Spreadsheet {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class RadSpreadsheetResources {
        
        public static string Spreadsheet_MessageBox_InvalidUriDescription {
            get {
                return ResourceManager.GetString("Spreadsheet_MessageBox_InvalidUriDescription", resourceCulture);
            }
        }
        
        public static string Spreadsheet_MessageBox_SingleCellSelectedForPrintArea {
            get {
                return ResourceManager.GetString("Spreadsheet_MessageBox_SingleCellSelectedForPrintArea", resourceCulture);
            }
        }
        
        public static string Spreadsheet_MessageBox_Warning {
            get {
                return ResourceManager.GetString("Spreadsheet_MessageBox_Warning", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NameBox_InvalidNameMessage {
            get {
                return ResourceManager.GetString("Spreadsheet_NameBox_InvalidNameMessage", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NameCollection_EmptyWorkbookError {
            get {
                return ResourceManager.GetString("Spreadsheet_NameCollection_EmptyWorkbookError", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NameManagerDialog_Comment {
            get {
                return ResourceManager.GetString("Spreadsheet_NameManagerDialog_Comment", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NameManagerDialog_ConfirmMessage {
            get {
                return ResourceManager.GetString("Spreadsheet_NameManagerDialog_ConfirmMessage", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NameManagerDialog_Delete {
            get {
                return ResourceManager.GetString("Spreadsheet_NameManagerDialog_Delete", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NameManagerDialog_DeleteConfirm_Header {
            get {
                return ResourceManager.GetString("Spreadsheet_NameManagerDialog_DeleteConfirm_Header", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NameManagerDialog_DeleteConfirm_Message {
            get {
                return ResourceManager.GetString("Spreadsheet_NameManagerDialog_DeleteConfirm_Message", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NameManagerDialog_Edit {
            get {
                return ResourceManager.GetString("Spreadsheet_NameManagerDialog_Edit", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NameManagerDialog_Header {
            get {
                return ResourceManager.GetString("Spreadsheet_NameManagerDialog_Header", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NameManagerDialog_Name {
            get {
                return ResourceManager.GetString("Spreadsheet_NameManagerDialog_Name", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NameManagerDialog_New {
            get {
                return ResourceManager.GetString("Spreadsheet_NameManagerDialog_New", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NameManagerDialog_RefersTo {
            get {
                return ResourceManager.GetString("Spreadsheet_NameManagerDialog_RefersTo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NameManagerDialog_Scope {
            get {
                return ResourceManager.GetString("Spreadsheet_NameManagerDialog_Scope", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NameManagerDialog_Value {
            get {
                return ResourceManager.GetString("Spreadsheet_NameManagerDialog_Value", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NumberFormatCombobox_LongDate {
            get {
                return ResourceManager.GetString("Spreadsheet_NumberFormatCombobox_LongDate", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NumberFormatComboBox_MoreFormats {
            get {
                return ResourceManager.GetString("Spreadsheet_NumberFormatComboBox_MoreFormats", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NumberFormatCombobox_NoFormat {
            get {
                return ResourceManager.GetString("Spreadsheet_NumberFormatCombobox_NoFormat", resourceCulture);
            }
        }
        
        public static string Spreadsheet_NumberFormatCombobox_ShortDate {
            get {
                return ResourceManager.GetString("Spreadsheet_NumberFormatCombobox_ShortDate", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_AdjustTo {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_AdjustTo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_BlackAndWhite {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_BlackAndWhite", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_Bottom {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_Bottom", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_CenterOnPage {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_CenterOnPage", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_DownThenOver {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_DownThenOver", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_DraftQuality {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_DraftQuality", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_FirstPageNumber {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_FirstPageNumber", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_FitTo {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_FitTo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_Footer {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_Footer", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_Gridlines {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_Gridlines", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_Header {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_Header", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_Horizontally {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_Horizontally", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_IntegerIsNotValid {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_IntegerIsNotValid", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_Landscape {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_Landscape", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_Left {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_Left", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_MarginsTabHeader {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_MarginsTabHeader", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_MarginValuesMustBePositive {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_MarginValuesMustBePositive", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_Orientation {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_Orientation", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_OverThenDown {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_OverThenDown", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_PageOrder {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_PageOrder", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_PagesWideBy {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_PagesWideBy", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_PageTabHeader {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_PageTabHeader", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_PaperSize {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_PaperSize", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_PercentNormalSize {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_PercentNormalSize", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_Portrait {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_Portrait", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_Right {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_Right", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_RowAndColumnHeadings {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_RowAndColumnHeadings", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_Scaling {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_Scaling", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_SheetTabHeader {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_SheetTabHeader", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_tall {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_tall", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_Top {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_Top", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PageSetupDialog_Vertically {
            get {
                return ResourceManager.GetString("Spreadsheet_PageSetupDialog_Vertically", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Printing_PageSetup {
            get {
                return ResourceManager.GetString("Spreadsheet_Printing_PageSetup", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Printing_Print {
            get {
                return ResourceManager.GetString("Spreadsheet_Printing_Print", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_111222333 {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_111222333", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_123123123 {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_123123123", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_Collated {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_Collated", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_Copies {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_Copies", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_CustomMargins {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_CustomMargins", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_CustomScaling {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_CustomScaling", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_CustomScalingOptions {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_CustomScalingOptions", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_IgnorePrintArea {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_IgnorePrintArea", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_LandscapeOrientation {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_LandscapeOrientation", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_LastCustomSettings {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_LastCustomSettings", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_MorePaperSizes {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_MorePaperSizes", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_NarrowMargins {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_NarrowMargins", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_NormalMargins {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_NormalMargins", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_NoScaling {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_NoScaling", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_Of {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_Of", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_OnlyPrintTheActiveSheet {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_OnlyPrintTheActiveSheet", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_OnlyPrintTheCurrentSelection {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_OnlyPrintTheCurrentSelection", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_Pages {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_Pages", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_PortraitOrientation {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_PortraitOrientation", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_PrintActiveSheet {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_PrintActiveSheet", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_PrintEntireWorkbook {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_PrintEntireWorkbook", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_PrintSelection {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_PrintSelection", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_PrintSheetAtTheirActualSize {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_PrintSheetAtTheirActualSize", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_PrintTheEntireWorkbook {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_PrintTheEntireWorkbook", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_Settings {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_Settings", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_To {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_To", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_Uncollated {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_Uncollated", resourceCulture);
            }
        }
        
        public static string Spreadsheet_PrintPreview_WideMargins {
            get {
                return ResourceManager.GetString("Spreadsheet_PrintPreview_WideMargins", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ProtectDialog_AllowUsersTo {
            get {
                return ResourceManager.GetString("Spreadsheet_ProtectDialog_AllowUsersTo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ProtectDialog_DeleteColumns {
            get {
                return ResourceManager.GetString("Spreadsheet_ProtectDialog_DeleteColumns", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ProtectDialog_DeleteRows {
            get {
                return ResourceManager.GetString("Spreadsheet_ProtectDialog_DeleteRows", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ProtectDialog_Filter {
            get {
                return ResourceManager.GetString("Spreadsheet_ProtectDialog_Filter", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ProtectDialog_FormatCells {
            get {
                return ResourceManager.GetString("Spreadsheet_ProtectDialog_FormatCells", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ProtectDialog_FormatColumns {
            get {
                return ResourceManager.GetString("Spreadsheet_ProtectDialog_FormatColumns", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ProtectDialog_FormatRows {
            get {
                return ResourceManager.GetString("Spreadsheet_ProtectDialog_FormatRows", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ProtectDialog_HeaderSheet {
            get {
                return ResourceManager.GetString("Spreadsheet_ProtectDialog_HeaderSheet", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ProtectDialog_HeaderWorkbook {
            get {
                return ResourceManager.GetString("Spreadsheet_ProtectDialog_HeaderWorkbook", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ProtectDialog_InsertColumns {
            get {
                return ResourceManager.GetString("Spreadsheet_ProtectDialog_InsertColumns", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ProtectDialog_InsertRows {
            get {
                return ResourceManager.GetString("Spreadsheet_ProtectDialog_InsertRows", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ProtectDialog_Password {
            get {
                return ResourceManager.GetString("Spreadsheet_ProtectDialog_Password", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ProtectDialog_RepeatPassword {
            get {
                return ResourceManager.GetString("Spreadsheet_ProtectDialog_RepeatPassword", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ProtectDialog_Sort {
            get {
                return ResourceManager.GetString("Spreadsheet_ProtectDialog_Sort", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ProtectedWorksheet_Error {
            get {
                return ResourceManager.GetString("Spreadsheet_ProtectedWorksheet_Error", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Protection_ConfirmationPassword_Error {
            get {
                return ResourceManager.GetString("Spreadsheet_Protection_ConfirmationPassword_Error", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Protection_ProtectAProtectedSheet_Error {
            get {
                return ResourceManager.GetString("Spreadsheet_Protection_ProtectAProtectedSheet_Error", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Protection_ProtectAProtectedWorkbook_Error {
            get {
                return ResourceManager.GetString("Spreadsheet_Protection_ProtectAProtectedWorkbook_Error", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Protection_ToggleSheetProtection_Protect {
            get {
                return ResourceManager.GetString("Spreadsheet_Protection_ToggleSheetProtection_Protect", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Protection_ToggleSheetProtection_Unprotect {
            get {
                return ResourceManager.GetString("Spreadsheet_Protection_ToggleSheetProtection_Unprotect", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Protection_ToggleWorkbookProtection_Protect {
            get {
                return ResourceManager.GetString("Spreadsheet_Protection_ToggleWorkbookProtection_Protect", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Protection_ToggleWorkbookProtection_Unprotect {
            get {
                return ResourceManager.GetString("Spreadsheet_Protection_ToggleWorkbookProtection_Unprotect", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Protection_UnprotectAnUnprotectedSheet_Error {
            get {
                return ResourceManager.GetString("Spreadsheet_Protection_UnprotectAnUnprotectedSheet_Error", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Protection_UnprotectAnUnprotectedWorkbook_Error {
            get {
                return ResourceManager.GetString("Spreadsheet_Protection_UnprotectAnUnprotectedWorkbook_Error", resourceCulture);
            }
        }
        
        public static string Spreadsheet_RemoveCellsDialog_Delete {
            get {
                return ResourceManager.GetString("Spreadsheet_RemoveCellsDialog_Delete", resourceCulture);
            }
        }
        
        public static string Spreadsheet_RemoveCellsDialog_EntireColumn {
            get {
                return ResourceManager.GetString("Spreadsheet_RemoveCellsDialog_EntireColumn", resourceCulture);
            }
        }
        
        public static string Spreadsheet_RemoveCellsDialog_EntireRow {
            get {
                return ResourceManager.GetString("Spreadsheet_RemoveCellsDialog_EntireRow", resourceCulture);
            }
        }
        
        public static string Spreadsheet_RemoveCellsDialog_Header {
            get {
                return ResourceManager.GetString("Spreadsheet_RemoveCellsDialog_Header", resourceCulture);
            }
        }
        
        public static string Spreadsheet_RemoveCellsDialog_ShiftCellsLeft {
            get {
                return ResourceManager.GetString("Spreadsheet_RemoveCellsDialog_ShiftCellsLeft", resourceCulture);
            }
        }
        
        public static string Spreadsheet_RemoveCellsDialog_ShiftCellsUp {
            get {
                return ResourceManager.GetString("Spreadsheet_RemoveCellsDialog_ShiftCellsUp", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ScaleFactorDialog_Custom {
            get {
                return ResourceManager.GetString("Spreadsheet_ScaleFactorDialog_Custom", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ScaleFactorDialog_Header {
            get {
                return ResourceManager.GetString("Spreadsheet_ScaleFactorDialog_Header", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ScaleFactorDialog_Magnification {
            get {
                return ResourceManager.GetString("Spreadsheet_ScaleFactorDialog_Magnification", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ScaleFactorDialog_RangeError {
            get {
                return ResourceManager.GetString("Spreadsheet_ScaleFactorDialog_RangeError", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SelectColorDialog_Current {
            get {
                return ResourceManager.GetString("Spreadsheet_SelectColorDialog_Current", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SelectColorDialog_Custom {
            get {
                return ResourceManager.GetString("Spreadsheet_SelectColorDialog_Custom", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SelectColorDialog_Header {
            get {
                return ResourceManager.GetString("Spreadsheet_SelectColorDialog_Header", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SelectColorDialog_New {
            get {
                return ResourceManager.GetString("Spreadsheet_SelectColorDialog_New", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SelectColorDialog_Standard {
            get {
                return ResourceManager.GetString("Spreadsheet_SelectColorDialog_Standard", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_AutoFill {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_AutoFill", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_Columns {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_Columns", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_Date {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_Date", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_DateUnit {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_DateUnit", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_Day {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_Day", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_Growth {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_Growth", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_Header {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_Header", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_Linear {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_Linear", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_Month {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_Month", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_Rows {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_Rows", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_SeriesIn {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_SeriesIn", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_StepValue {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_StepValue", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_StopValue {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_StopValue", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_Trend {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_Trend", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_Type {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_Type", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_Weekday {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_Weekday", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SeriesDialog_Year {
            get {
                return ResourceManager.GetString("Spreadsheet_SeriesDialog_Year", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SheetSelector_Delete {
            get {
                return ResourceManager.GetString("Spreadsheet_SheetSelector_Delete", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SheetSelector_Insert {
            get {
                return ResourceManager.GetString("Spreadsheet_SheetSelector_Insert", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SheetSelector_Rename {
            get {
                return ResourceManager.GetString("Spreadsheet_SheetSelector_Rename", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SheetSelector_TabColor {
            get {
                return ResourceManager.GetString("Spreadsheet_SheetSelector_TabColor", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Sorting_DuplicatedSortConditions {
            get {
                return ResourceManager.GetString("Spreadsheet_Sorting_DuplicatedSortConditions", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Sorting_InvalidSortCondition {
            get {
                return ResourceManager.GetString("Spreadsheet_Sorting_InvalidSortCondition", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SortingDialog_AddLevel {
            get {
                return ResourceManager.GetString("Spreadsheet_SortingDialog_AddLevel", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SortingDialog_CellColorSortType {
            get {
                return ResourceManager.GetString("Spreadsheet_SortingDialog_CellColorSortType", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SortingDialog_Column {
            get {
                return ResourceManager.GetString("Spreadsheet_SortingDialog_Column", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SortingDialog_CopyLevel {
            get {
                return ResourceManager.GetString("Spreadsheet_SortingDialog_CopyLevel", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SortingDialog_Custom {
            get {
                return ResourceManager.GetString("Spreadsheet_SortingDialog_Custom", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SortingDialog_DeleteLevel {
            get {
                return ResourceManager.GetString("Spreadsheet_SortingDialog_DeleteLevel", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SortingDialog_FontColorSortType {
            get {
                return ResourceManager.GetString("Spreadsheet_SortingDialog_FontColorSortType", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SortingDialog_Header {
            get {
                return ResourceManager.GetString("Spreadsheet_SortingDialog_Header", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SortingDialog_LargestToSmallest {
            get {
                return ResourceManager.GetString("Spreadsheet_SortingDialog_LargestToSmallest", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SortingDialog_OnBottom {
            get {
                return ResourceManager.GetString("Spreadsheet_SortingDialog_OnBottom", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SortingDialog_OnTop {
            get {
                return ResourceManager.GetString("Spreadsheet_SortingDialog_OnTop", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SortingDialog_SmallestToLargest {
            get {
                return ResourceManager.GetString("Spreadsheet_SortingDialog_SmallestToLargest", resourceCulture);
            }
        }
        
        public static string Spreadsheet_SortingDialog_ValuesSortType {
            get {
                return ResourceManager.GetString("Spreadsheet_SortingDialog_ValuesSortType", resourceCulture);
            }
        }
        
        public static string Spreadsheet_StatusBar_Ready {
            get {
                return ResourceManager.GetString("Spreadsheet_StatusBar_Ready", resourceCulture);
            }
        }
        
        public static string Spreadsheet_StatusBar_ReadyCapital {
            get {
                return ResourceManager.GetString("Spreadsheet_StatusBar_ReadyCapital", resourceCulture);
            }
        }
    }
}
