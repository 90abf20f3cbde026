#pragma warning disable 1591

namespace DravoLio.Startup.Localization.Languages.Spreadsheet {
    
    public partial class RadSpreadsheetResources {
        
        public static string Spreadsheet_Functions_Received_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Received_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Received_InvestmentInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Received_InvestmentInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Received_MaturityInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Received_MaturityInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Received_SettlementInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Received_SettlementInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Rept_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Rept_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Rept_NumberTimesInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Rept_NumberTimesInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Rept_TextInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Rept_TextInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Right_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Right_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Right_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Right_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Round_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Round_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Round_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Round_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Round_NumDigitsInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Round_NumDigitsInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_RoundDown_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_RoundDown_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_RoundDown_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_RoundDown_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_RoundUp_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_RoundUp_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_RoundUp_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_RoundUp_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_RoundUpDown_NumDigitsInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_RoundUpDown_NumDigitsInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Rri_FvInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Rri_FvInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Rri_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Rri_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Rri_NperInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Rri_NperInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Rri_PvInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Rri_PvInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Search_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Search_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sec_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sec_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sec_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sec_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sech_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sech_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sech_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sech_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Second_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Second_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Second_SerialNumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Second_SerialNumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sign_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sign_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sign_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sign_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sin_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sin_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sin_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sin_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sinh_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sinh_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sinh_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sinh_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sln_CostInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sln_CostInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sln_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sln_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sln_LifeInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sln_LifeInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sln_SalvageInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sln_SalvageInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sqrt_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sqrt_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sqrt_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sqrt_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_SqrtPi_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_SqrtPi_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_SqrtPi_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_SqrtPi_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Stdev_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Stdev_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Stdev_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Stdev_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_StdevA_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_StdevA_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_StdevA_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_StdevA_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_StdevP_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_StdevP_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_StdevP_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_StdevP_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_StdevPA_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_StdevPA_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_StdevPA_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_StdevPA_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sum_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sum_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Sum_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Sum_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_SumIf_Criteria {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_SumIf_Criteria", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_SumIf_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_SumIf_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_SumIf_Range {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_SumIf_Range", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_SumIf_SumRange {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_SumIf_SumRange", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_SumSq_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_SumSq_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_SumSq_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_SumSq_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Syd_CostInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Syd_CostInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Syd_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Syd_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Syd_LifeInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Syd_LifeInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Syd_PerInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Syd_PerInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Syd_SalvageInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Syd_SalvageInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Tan_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Tan_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Tan_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Tan_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Tanh_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Tanh_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Tanh_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Tanh_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_TBill_DiscountInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_TBill_DiscountInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_TBill_MaturityInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_TBill_MaturityInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_TBill_SettlementInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_TBill_SettlementInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_TBillEq_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_TBillEq_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_TBillPrice_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_TBillPrice_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_TBillYield_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_TBillYield_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_TBillYield_PrInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_TBillYield_PrInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Time_HourInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Time_HourInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Time_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Time_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Time_MinuteInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Time_MinuteInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Time_SecondInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Time_SecondInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_TimeValue_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_TimeValue_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_TimeValue_TimeTextInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_TimeValue_TimeTextInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Today_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Today_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_True_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_True_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Trunc_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Trunc_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Trunc_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Trunc_NumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Trunc_NumDigitsInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Trunc_NumDigitsInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Type_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Type_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Type_ValueInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Type_ValueInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Upper_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Upper_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Upper_TextInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Upper_TextInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Vdb_CostInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Vdb_CostInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Vdb_EndPeriodInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Vdb_EndPeriodInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Vdb_FactorInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Vdb_FactorInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Vdb_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Vdb_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Vdb_LifeInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Vdb_LifeInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Vdb_NoSwitchInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Vdb_NoSwitchInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Vdb_SalvageInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Vdb_SalvageInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Vdb_StartPeriodInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Vdb_StartPeriodInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Xor_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Xor_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Xor_LogicalInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Xor_LogicalInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Year_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Year_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Year_SerialNumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Year_SerialNumberInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Yield_BasisInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Yield_BasisInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Yield_FrequencyInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Yield_FrequencyInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Yield_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Yield_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Yield_MaturityInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Yield_MaturityInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Yield_PrInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Yield_PrInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Yield_RateInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Yield_RateInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Yield_RedemptionInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Yield_RedemptionInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_Yield_SettlementInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Yield_SettlementInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_YieldDisc_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_YieldDisc_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_YieldMat_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_YieldMat_Info", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_YieldMat_IssueInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_YieldMat_IssueInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_YieldMat_PrInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_YieldMat_PrInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Functions_YieldMat_RateInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_YieldMat_RateInfo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_FunctionsMenu_InsertFunction {
            get {
                return ResourceManager.GetString("Spreadsheet_FunctionsMenu_InsertFunction", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertCellsDialog_EntireColumn {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertCellsDialog_EntireColumn", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertCellsDialog_EntireRow {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertCellsDialog_EntireRow", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertCellsDialog_Header {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertCellsDialog_Header", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertCellsDialog_Insert {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertCellsDialog_Insert", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertCellsDialog_ShiftCellsDown {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertCellsDialog_ShiftCellsDown", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertCellsDialog_ShiftCellsRight {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertCellsDialog_ShiftCellsRight", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_All {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_All", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_DateTime {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_DateTime", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_Engineering {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_Engineering", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_Financial {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_Financial", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_Go {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_Go", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_Header {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_Header", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_Information {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_Information", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_Logical {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_Logical", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_LookupReference {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_LookupReference", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_MathTrig {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_MathTrig", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_MostRecentlyUsed {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_MostRecentlyUsed", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_Recommended {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_Recommended", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_SearchForAFunction {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_SearchForAFunction", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_SelectAFunction {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_SelectAFunction", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_SelectCategory {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_SelectCategory", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_Statistical {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_Statistical", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_Text {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_Text", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertFunctionDialog_Type {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunctionDialog_Type", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertHyperlinkDialog_Address {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertHyperlinkDialog_Address", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertHyperlinkDialog_EMailAddress {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertHyperlinkDialog_EMailAddress", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertHyperlinkDialog_EMailAddressColumn {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertHyperlinkDialog_EMailAddressColumn", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertHyperlinkDialog_Header {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertHyperlinkDialog_Header", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertHyperlinkDialog_LinkTo {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertHyperlinkDialog_LinkTo", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertHyperlinkDialog_PlaceInDocument {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertHyperlinkDialog_PlaceInDocument", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertHyperlinkDialog_RecentlyUsedCellReferences {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertHyperlinkDialog_RecentlyUsedCellReferences", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertHyperlinkDialog_RecentlyUsedEMailAddresses {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertHyperlinkDialog_RecentlyUsedEMailAddresses", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertHyperlinkDialog_RecentlyUsedWebPages {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertHyperlinkDialog_RecentlyUsedWebPages", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertHyperlinkDialog_ScreenTip {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertHyperlinkDialog_ScreenTip", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertHyperlinkDialog_Subject {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertHyperlinkDialog_Subject", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertHyperlinkDialog_TextToDisplay {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertHyperlinkDialog_TextToDisplay", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertHyperlinkDialog_TypeTheCellReference {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertHyperlinkDialog_TypeTheCellReference", resourceCulture);
            }
        }
        
        public static string Spreadsheet_InsertHyperlinkDialog_WebPage {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertHyperlinkDialog_WebPage", resourceCulture);
            }
        }
        
        public static string Spreadsheet_MessageBox_CommandCannotBeUsed {
            get {
                return ResourceManager.GetString("Spreadsheet_MessageBox_CommandCannotBeUsed", resourceCulture);
            }
        }
        
        public static string Spreadsheet_MessageBox_ConfirmUnmergingCellsMessage {
            get {
                return ResourceManager.GetString("Spreadsheet_MessageBox_ConfirmUnmergingCellsMessage", resourceCulture);
            }
        }
        
        public static string Spreadsheet_MessageBox_Error {
            get {
                return ResourceManager.GetString("Spreadsheet_MessageBox_Error", resourceCulture);
            }
        }
        
        public static string Spreadsheet_MessageBox_InvalidReference {
            get {
                return ResourceManager.GetString("Spreadsheet_MessageBox_InvalidReference", resourceCulture);
            }
        }
        
        public static string Spreadsheet_MessageBox_InvalidReferenceDescription {
            get {
                return ResourceManager.GetString("Spreadsheet_MessageBox_InvalidReferenceDescription", resourceCulture);
            }
        }
        
        public static string Spreadsheet_MessageBox_InvalidUri {
            get {
                return ResourceManager.GetString("Spreadsheet_MessageBox_InvalidUri", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
