namespace DravoLio.Startup.Localization.Languages.Spreadsheet {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class RadSpreadsheetResources {

        public static string Spreadsheet_Functions_Args_RowNum {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_RowNum", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_Salvage {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Salvage", resourceCulture);
            }
        }

        public static string Spreadsheet_Functions_Args_Second {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Second", resourceCulture);
            }
        }

        public static string Spreadsheet_Functions_Args_SerialNumber {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_SerialNumber", resourceCulture);
            }
        }

        public static string Spreadsheet_Functions_Args_Settlement {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Settlement", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_ShiftAmount {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_ShiftAmount", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_Significance {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Significance", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_StartNumber {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_StartNumber", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_StartPeriod {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_StartPeriod", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_Step {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Step", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_Suffix {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Suffix", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_SumRange {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_SumRange", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_Text {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Text", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_TimeText {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_TimeText", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_To_unit {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_To_unit", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_Type {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Type", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_UpperLimit {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_UpperLimit", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_Value {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Value", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_Value1 {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Value1", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_Value2 {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Value2", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_ValueIfFalse {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_ValueIfFalse", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_ValueIfTrue {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_ValueIfTrue", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_WithinText {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_WithinText", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_X {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_X", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_XNum {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_XNum", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_Year {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Year", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_Yld {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Yld", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Args_YNum {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_YNum", resourceCulture);
            }
        }

        public static string Spreadsheet_Functions_Asin_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Asin_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Asin_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Asin_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Asinh_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Asinh_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Asinh_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Asinh_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Atan_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Atan_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Atan_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Atan_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Atan2_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Atan2_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Atan2_XNumInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Atan2_XNumInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Atan2_YNumInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Atan2_YNumInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Atanh_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Atanh_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Atanh_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Atanh_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Average_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Average_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Average_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Average_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_AverageA_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AverageA_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_AverageA_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AverageA_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BesselI_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BesselI_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BesselI_NInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BesselI_NInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BesselI_XInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BesselI_XInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BesselJ_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BesselJ_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BesselJ_NInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BesselJ_NInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BesselJ_XInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BesselJ_XInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BesselK_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BesselK_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BesselK_NInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BesselK_NInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BesselK_XInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BesselK_XInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BesselY_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BesselY_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BesselY_NInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BesselY_NInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BesselY_XInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BesselY_XInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Bin2Dec_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Bin2Dec_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Bin2Dec_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Bin2Dec_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Bin2Hex_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Bin2Hex_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Bin2Hex_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Bin2Hex_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Bin2Hex_PlacesInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Bin2Hex_PlacesInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Bin2Oct_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Bin2Oct_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Bin2Oct_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Bin2Oct_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Bin2Oct_PlacesInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Bin2Oct_PlacesInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BitAnd_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BitAnd_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BitAnd_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BitAnd_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BitLShift_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BitLShift_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BitOr_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BitOr_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BitOr_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BitOr_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BitRShift_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BitRShift_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BitShift_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BitShift_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BitShift_ShiftAmountInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BitShift_ShiftAmountInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_BitXor_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_BitXor_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Ceiling_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Ceiling_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Ceiling_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Ceiling_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Ceiling_SignificanceInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Ceiling_SignificanceInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CeilingMath_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CeilingMath_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CeilingMath_ModeInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CeilingMath_ModeInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CeilingMath_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CeilingMath_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CeilingMath_SignificanceInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CeilingMath_SignificanceInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CeilingPrecise_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CeilingPrecise_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CeilingPrecise_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CeilingPrecise_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CeilingPrecise_SignificanceInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CeilingPrecise_SignificanceInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Char_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Char_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Char_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Char_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Code_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Code_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Code_TextInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Code_TextInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Combin_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Combin_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Combin_NumberChosenInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Combin_NumberChosenInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Combin_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Combin_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Complex_I_numInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Complex_I_numInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Complex_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Complex_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Complex_Real_numInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Complex_Real_numInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Complex_SuffixInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Complex_SuffixInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Concatenate_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Concatenate_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Concatenate_TextInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Concatenate_TextInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Convert_From_unitInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Convert_From_unitInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Convert_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Convert_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Convert_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Convert_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Convert_To_unitInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Convert_To_unitInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Cos_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Cos_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Cos_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Cos_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Cosh_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Cosh_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Cosh_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Cosh_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Cot_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Cot_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Cot_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Cot_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Coth_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Coth_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Coth_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Coth_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CountIf_Criteria {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CountIf_Criteria", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CountIf_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CountIf_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CountIf_Range {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CountIf_Range", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Coup_BasisInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Coup_BasisInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Coup_FrequencyInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Coup_FrequencyInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Coup_MaturityInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Coup_MaturityInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Coup_SettlementInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Coup_SettlementInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CoupDayBs_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CoupDayBs_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CoupDays_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CoupDays_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CoupDaysNc_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CoupDaysNc_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CoupNcd_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CoupNcd_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CoupNum_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CoupNum_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CoupPcd_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CoupPcd_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Csc_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Csc_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Csc_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Csc_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Csch_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Csch_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Csch_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Csch_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Cum_EndPeriodInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Cum_EndPeriodInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Cum_NperInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Cum_NperInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Cum_PvInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Cum_PvInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Cum_RateInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Cum_RateInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Cum_StartPeriodInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Cum_StartPeriodInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Cum_TypeInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Cum_TypeInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CumIPmt_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CumIPmt_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_CumPrinc_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_CumPrinc_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Date_DayInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Date_DayInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Date_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Date_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Date_MonthInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Date_MonthInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Date_YearInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Date_YearInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Datevalue_DateTextInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Datevalue_DateTextInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_DateValue_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_DateValue_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Day_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Day_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Day_SerialNumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Day_SerialNumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Db_CostInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Db_CostInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Db_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Db_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Db_LifeInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Db_LifeInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Db_MonthInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Db_MonthInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Db_PeriodInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Db_PeriodInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Db_SalvageInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Db_SalvageInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Dec2Bin_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Dec2Bin_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Dec2Bin_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Dec2Bin_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Dec2Bin_PlacesInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Dec2Bin_PlacesInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Dec2Hex_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Dec2Hex_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Dec2Hex_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Dec2Hex_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Dec2Hex_PlacesInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Dec2Hex_PlacesInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Dec2Oct_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Dec2Oct_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Dec2Oct_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Dec2Oct_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Dec2Oct_PlacesInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Dec2Oct_PlacesInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Degrees_AngleInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Degrees_AngleInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Degrees_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Degrees_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Delta_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Delta_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Delta_Number1Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Delta_Number1Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Delta_Number2Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Delta_Number2Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Disc_BasisInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Disc_BasisInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Disc_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Disc_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Disc_MaturityInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Disc_MaturityInfo", resourceCulture);
            }
        }
    }
}
