namespace DravoLio.Startup.Localization.Languages.Spreadsheet
{
    public partial class RadSpreadsheetResources
    {
        public static string Spreadsheet_Functions_Disc_PrInfo => ResourceManager.GetString("Spreadsheet_Functions_Disc_PrInfo", resourceCulture);

        public static string Spreadsheet_Functions_Disc_RedemptionInfo => ResourceManager.GetString("Spreadsheet_Functions_Disc_RedemptionInfo", resourceCulture);

        public static string Spreadsheet_Functions_Disc_SettlementInfo => ResourceManager.GetString("Spreadsheet_Functions_Disc_SettlementInfo", resourceCulture);

        public static string Spreadsheet_Functions_Dollar_FractionInfo => ResourceManager.GetString("Spreadsheet_Functions_Dollar_FractionInfo", resourceCulture);

        public static string Spreadsheet_Functions_DollarDe_FractionalDollarInfo => ResourceManager.GetString("Spreadsheet_Functions_DollarDe_FractionalDollarInfo", resourceCulture);

        public static string Spreadsheet_Functions_DollarDe_Info => ResourceManager.GetString("Spreadsheet_Functions_DollarDe_Info", resourceCulture);

        public static string Spreadsheet_Functions_DollarFr_DecimalDollarInfo => ResourceManager.GetString("Spreadsheet_Functions_DollarFr_DecimalDollarInfo", resourceCulture);

        public static string Spreadsheet_Functions_DollarFr_Info => ResourceManager.GetString("Spreadsheet_Functions_DollarFr_Info", resourceCulture);

        public static string Spreadsheet_Functions_Duration_BasisInfo => ResourceManager.GetString("Spreadsheet_Functions_Duration_BasisInfo", resourceCulture);

        public static string Spreadsheet_Functions_Duration_CouponInfo => ResourceManager.GetString("Spreadsheet_Functions_Duration_CouponInfo", resourceCulture);

        public static string Spreadsheet_Functions_Duration_FrequencyInfo => ResourceManager.GetString("Spreadsheet_Functions_Duration_FrequencyInfo", resourceCulture);

        public static string Spreadsheet_Functions_Duration_Info => ResourceManager.GetString("Spreadsheet_Functions_Duration_Info", resourceCulture);

        public static string Spreadsheet_Functions_Duration_MaturityInfo => ResourceManager.GetString("Spreadsheet_Functions_Duration_MaturityInfo", resourceCulture);

        public static string Spreadsheet_Functions_Duration_SettlementInfo => ResourceManager.GetString("Spreadsheet_Functions_Duration_SettlementInfo", resourceCulture);

        public static string Spreadsheet_Functions_Duration_YldInfo => ResourceManager.GetString("Spreadsheet_Functions_Duration_YldInfo", resourceCulture);

        public static string Spreadsheet_Functions_Effect_Info => ResourceManager.GetString("Spreadsheet_Functions_Effect_Info", resourceCulture);

        public static string Spreadsheet_Functions_Effect_NominalRateInfo => ResourceManager.GetString("Spreadsheet_Functions_Effect_NominalRateInfo", resourceCulture);

        public static string Spreadsheet_Functions_Effect_NperyInfo => ResourceManager.GetString("Spreadsheet_Functions_Effect_NperyInfo", resourceCulture);

        public static string Spreadsheet_Functions_Erf_Info => ResourceManager.GetString("Spreadsheet_Functions_Erf_Info", resourceCulture);

        public static string Spreadsheet_Functions_Erf_LowerLimitInfo => ResourceManager.GetString("Spreadsheet_Functions_Erf_LowerLimitInfo", resourceCulture);

        public static string Spreadsheet_Functions_Erf_UpperLimitInfo => ResourceManager.GetString("Spreadsheet_Functions_Erf_UpperLimitInfo", resourceCulture);

        public static string Spreadsheet_Functions_ErfC_Info => ResourceManager.GetString("Spreadsheet_Functions_ErfC_Info", resourceCulture);

        public static string Spreadsheet_Functions_ErfC_XInfo => ResourceManager.GetString("Spreadsheet_Functions_ErfC_XInfo", resourceCulture);

        public static string Spreadsheet_Functions_ErfCPrecise_Info => ResourceManager.GetString("Spreadsheet_Functions_ErfCPrecise_Info", resourceCulture);

        public static string Spreadsheet_Functions_ErfCPrecise_XInfo => ResourceManager.GetString("Spreadsheet_Functions_ErfCPrecise_XInfo", resourceCulture);

        public static string Spreadsheet_Functions_ErfPrecise_Info => ResourceManager.GetString("Spreadsheet_Functions_ErfPrecise_Info", resourceCulture);

        public static string Spreadsheet_Functions_ErfPrecise_XInfo => ResourceManager.GetString("Spreadsheet_Functions_ErfPrecise_XInfo", resourceCulture);

        public static string Spreadsheet_Functions_ErrorType_Info => ResourceManager.GetString("Spreadsheet_Functions_ErrorType_Info", resourceCulture);

        public static string Spreadsheet_Functions_ErrorType_ValueInfo => ResourceManager.GetString("Spreadsheet_Functions_ErrorType_ValueInfo", resourceCulture);

        public static string Spreadsheet_Functions_Even_Info => ResourceManager.GetString("Spreadsheet_Functions_Even_Info", resourceCulture);

        public static string Spreadsheet_Functions_Even_NumberInfo => ResourceManager.GetString("Spreadsheet_Functions_Even_NumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_Exact_Info => ResourceManager.GetString("Spreadsheet_Functions_Exact_Info", resourceCulture);

        public static string Spreadsheet_Functions_Exact_Text1Info => ResourceManager.GetString("Spreadsheet_Functions_Exact_Text1Info", resourceCulture);

        public static string Spreadsheet_Functions_Exact_Text2Info => ResourceManager.GetString("Spreadsheet_Functions_Exact_Text2Info", resourceCulture);

        public static string Spreadsheet_Functions_Exp_Info => ResourceManager.GetString("Spreadsheet_Functions_Exp_Info", resourceCulture);

        public static string Spreadsheet_Functions_Exp_NumberInfo => ResourceManager.GetString("Spreadsheet_Functions_Exp_NumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_Fact_Info => ResourceManager.GetString("Spreadsheet_Functions_Fact_Info", resourceCulture);

        public static string Spreadsheet_Functions_Fact_NumberInfo => ResourceManager.GetString("Spreadsheet_Functions_Fact_NumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_Factdouble_Info => ResourceManager.GetString("Spreadsheet_Functions_Factdouble_Info", resourceCulture);

        public static string Spreadsheet_Functions_Factdouble_NumberInfo => ResourceManager.GetString("Spreadsheet_Functions_Factdouble_NumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_False_Info => ResourceManager.GetString("Spreadsheet_Functions_False_Info", resourceCulture);

        public static string Spreadsheet_Functions_Find_Info => ResourceManager.GetString("Spreadsheet_Functions_Find_Info", resourceCulture);

        public static string Spreadsheet_Functions_FindSearch_FindTextInfo => ResourceManager.GetString("Spreadsheet_Functions_FindSearch_FindTextInfo", resourceCulture);

        public static string Spreadsheet_Functions_FindSearch_StartNumberInfo => ResourceManager.GetString("Spreadsheet_Functions_FindSearch_StartNumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_FindSearch_WithinTextInfo => ResourceManager.GetString("Spreadsheet_Functions_FindSearch_WithinTextInfo", resourceCulture);

        public static string Spreadsheet_Functions_Floor_Info => ResourceManager.GetString("Spreadsheet_Functions_Floor_Info", resourceCulture);

        public static string Spreadsheet_Functions_Floor_NumberInfo => ResourceManager.GetString("Spreadsheet_Functions_Floor_NumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_Floor_SignificanceInfo => ResourceManager.GetString("Spreadsheet_Functions_Floor_SignificanceInfo", resourceCulture);

        public static string Spreadsheet_Functions_FloorMath_Info => ResourceManager.GetString("Spreadsheet_Functions_FloorMath_Info", resourceCulture);

        public static string Spreadsheet_Functions_FloorMath_ModeInfo => ResourceManager.GetString("Spreadsheet_Functions_FloorMath_ModeInfo", resourceCulture);

        public static string Spreadsheet_Functions_FloorPrecise_Info => ResourceManager.GetString("Spreadsheet_Functions_FloorPrecise_Info", resourceCulture);

        public static string Spreadsheet_Functions_Fv_Info => ResourceManager.GetString("Spreadsheet_Functions_Fv_Info", resourceCulture);

        public static string Spreadsheet_Functions_Fv_NperInfo => ResourceManager.GetString("Spreadsheet_Functions_Fv_NperInfo", resourceCulture);

        public static string Spreadsheet_Functions_Fv_PmtInfo => ResourceManager.GetString("Spreadsheet_Functions_Fv_PmtInfo", resourceCulture);

        public static string Spreadsheet_Functions_Fv_PvInfo => ResourceManager.GetString("Spreadsheet_Functions_Fv_PvInfo", resourceCulture);

        public static string Spreadsheet_Functions_Fv_RateInfo => ResourceManager.GetString("Spreadsheet_Functions_Fv_RateInfo", resourceCulture);

        public static string Spreadsheet_Functions_Fv_TypeInfo => ResourceManager.GetString("Spreadsheet_Functions_Fv_TypeInfo", resourceCulture);

        public static string Spreadsheet_Functions_Gcd_Info => ResourceManager.GetString("Spreadsheet_Functions_Gcd_Info", resourceCulture);

        public static string Spreadsheet_Functions_Gcd_NumberInfo => ResourceManager.GetString("Spreadsheet_Functions_Gcd_NumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_GEStep_Info => ResourceManager.GetString("Spreadsheet_Functions_GEStep_Info", resourceCulture);

        public static string Spreadsheet_Functions_GEStep_NumberInfo => ResourceManager.GetString("Spreadsheet_Functions_GEStep_NumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_GEStep_StepInfo => ResourceManager.GetString("Spreadsheet_Functions_GEStep_StepInfo", resourceCulture);

        public static string Spreadsheet_Functions_Hex2Bin_Info => ResourceManager.GetString("Spreadsheet_Functions_Hex2Bin_Info", resourceCulture);

        public static string Spreadsheet_Functions_Hex2Bin_NumberInfo => ResourceManager.GetString("Spreadsheet_Functions_Hex2Bin_NumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_Hex2Bin_PlacesInfo => ResourceManager.GetString("Spreadsheet_Functions_Hex2Bin_PlacesInfo", resourceCulture);

        public static string Spreadsheet_Functions_Hex2Dec_Info => ResourceManager.GetString("Spreadsheet_Functions_Hex2Dec_Info", resourceCulture);

        public static string Spreadsheet_Functions_Hex2Dec_NumberInfo => ResourceManager.GetString("Spreadsheet_Functions_Hex2Dec_NumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_Hex2Oct_Info => ResourceManager.GetString("Spreadsheet_Functions_Hex2Oct_Info", resourceCulture);

        public static string Spreadsheet_Functions_Hex2Oct_NumberInfo => ResourceManager.GetString("Spreadsheet_Functions_Hex2Oct_NumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_Hex2Oct_PlacesInfo => ResourceManager.GetString("Spreadsheet_Functions_Hex2Oct_PlacesInfo", resourceCulture);

        public static string Spreadsheet_Functions_Hour_Info => ResourceManager.GetString("Spreadsheet_Functions_Hour_Info", resourceCulture);

        public static string Spreadsheet_Functions_Hour_SerialNumberInfo => ResourceManager.GetString("Spreadsheet_Functions_Hour_SerialNumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_Hyperlink_FriendlyNameInfo => ResourceManager.GetString("Spreadsheet_Functions_Hyperlink_FriendlyNameInfo", resourceCulture);

        public static string Spreadsheet_Functions_Hyperlink_Info => ResourceManager.GetString("Spreadsheet_Functions_Hyperlink_Info", resourceCulture);

        public static string Spreadsheet_Functions_Hyperlink_LinkLocationInfo => ResourceManager.GetString("Spreadsheet_Functions_Hyperlink_LinkLocationInfo", resourceCulture);

        public static string Spreadsheet_Functions_If_Info => ResourceManager.GetString("Spreadsheet_Functions_If_Info", resourceCulture);

        public static string Spreadsheet_Functions_If_LogicalTestInfo => ResourceManager.GetString("Spreadsheet_Functions_If_LogicalTestInfo", resourceCulture);

        public static string Spreadsheet_Functions_If_ValueIfFalseInfo => ResourceManager.GetString("Spreadsheet_Functions_If_ValueIfFalseInfo", resourceCulture);

        public static string Spreadsheet_Functions_If_ValueIfTrueInfo => ResourceManager.GetString("Spreadsheet_Functions_If_ValueIfTrueInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImAbs_Info => ResourceManager.GetString("Spreadsheet_Functions_ImAbs_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImAbs_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImAbs_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_Imaginary_Info => ResourceManager.GetString("Spreadsheet_Functions_Imaginary_Info", resourceCulture);

        public static string Spreadsheet_Functions_Imaginary_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_Imaginary_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImArgument_Info => ResourceManager.GetString("Spreadsheet_Functions_ImArgument_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImArgument_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImArgument_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImConjugate_Info => ResourceManager.GetString("Spreadsheet_Functions_ImConjugate_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImConjugate_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImConjugate_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImCos_Info => ResourceManager.GetString("Spreadsheet_Functions_ImCos_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImCos_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImCos_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImCosh_Info => ResourceManager.GetString("Spreadsheet_Functions_ImCosh_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImCosh_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImCosh_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImCot_Info => ResourceManager.GetString("Spreadsheet_Functions_ImCot_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImCot_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImCot_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImCsc_Info => ResourceManager.GetString("Spreadsheet_Functions_ImCsc_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImCsc_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImCsc_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImCsch_Info => ResourceManager.GetString("Spreadsheet_Functions_ImCsch_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImCsch_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImCsch_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImDiv_Info => ResourceManager.GetString("Spreadsheet_Functions_ImDiv_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImDiv_Inumber1Info => ResourceManager.GetString("Spreadsheet_Functions_ImDiv_Inumber1Info", resourceCulture);

        public static string Spreadsheet_Functions_ImDiv_Inumber2Info => ResourceManager.GetString("Spreadsheet_Functions_ImDiv_Inumber2Info", resourceCulture);

        public static string Spreadsheet_Functions_ImExp_Info => ResourceManager.GetString("Spreadsheet_Functions_ImExp_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImExp_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImExp_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImLn_Info => ResourceManager.GetString("Spreadsheet_Functions_ImLn_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImLn_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImLn_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImLog10_Info => ResourceManager.GetString("Spreadsheet_Functions_ImLog10_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImLog10_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImLog10_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImLog2_Info => ResourceManager.GetString("Spreadsheet_Functions_ImLog2_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImLog2_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImLog2_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImPower_Info => ResourceManager.GetString("Spreadsheet_Functions_ImPower_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImPower_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImPower_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImPower_NumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImPower_NumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImProduct_Info => ResourceManager.GetString("Spreadsheet_Functions_ImProduct_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImProduct_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImProduct_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImReal_Info => ResourceManager.GetString("Spreadsheet_Functions_ImReal_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImReal_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImReal_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImSec_Info => ResourceManager.GetString("Spreadsheet_Functions_ImSec_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImSec_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImSec_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImSech_Info => ResourceManager.GetString("Spreadsheet_Functions_ImSech_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImSech_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImSech_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImSin_Info => ResourceManager.GetString("Spreadsheet_Functions_ImSin_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImSin_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImSin_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImSinh_Info => ResourceManager.GetString("Spreadsheet_Functions_ImSinh_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImSinh_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImSinh_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImSqrt_Info => ResourceManager.GetString("Spreadsheet_Functions_ImSqrt_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImSqrt_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImSqrt_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImSub_Info => ResourceManager.GetString("Spreadsheet_Functions_ImSub_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImSub_Inumber1Info => ResourceManager.GetString("Spreadsheet_Functions_ImSub_Inumber1Info", resourceCulture);

        public static string Spreadsheet_Functions_ImSub_Inumber2Info => ResourceManager.GetString("Spreadsheet_Functions_ImSub_Inumber2Info", resourceCulture);

        public static string Spreadsheet_Functions_ImSum_Info => ResourceManager.GetString("Spreadsheet_Functions_ImSum_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImSum_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImSum_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_ImTan_Info => ResourceManager.GetString("Spreadsheet_Functions_ImTan_Info", resourceCulture);

        public static string Spreadsheet_Functions_ImTan_InumberInfo => ResourceManager.GetString("Spreadsheet_Functions_ImTan_InumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_Index_AreaNum => ResourceManager.GetString("Spreadsheet_Functions_Index_AreaNum", resourceCulture);

        public static string Spreadsheet_Functions_Index_ColumnNum => ResourceManager.GetString("Spreadsheet_Functions_Index_ColumnNum", resourceCulture);

        public static string Spreadsheet_Functions_Index_Info => ResourceManager.GetString("Spreadsheet_Functions_Index_Info", resourceCulture);

        public static string Spreadsheet_Functions_Index_Reference => ResourceManager.GetString("Spreadsheet_Functions_Index_Reference", resourceCulture);

        public static string Spreadsheet_Functions_Index_RowNum => ResourceManager.GetString("Spreadsheet_Functions_Index_RowNum", resourceCulture);

        public static string Spreadsheet_Functions_Int_Info => ResourceManager.GetString("Spreadsheet_Functions_Int_Info", resourceCulture);

        public static string Spreadsheet_Functions_Int_NumberInfo => ResourceManager.GetString("Spreadsheet_Functions_Int_NumberInfo", resourceCulture);

        public static string Spreadsheet_Functions_IntRate_BasisInfo => ResourceManager.GetString("Spreadsheet_Functions_IntRate_BasisInfo", resourceCulture);

        public static string Spreadsheet_Functions_IntRate_Info => ResourceManager.GetString("Spreadsheet_Functions_IntRate_Info", resourceCulture);

        public static string Spreadsheet_Functions_IntRate_InvestmentInfo => ResourceManager.GetString("Spreadsheet_Functions_IntRate_InvestmentInfo", resourceCulture);

        public static string Spreadsheet_Functions_IntRate_MaturityInfo => ResourceManager.GetString("Spreadsheet_Functions_IntRate_MaturityInfo", resourceCulture);

        public static string Spreadsheet_Functions_IntRate_RedemptionInfo => ResourceManager.GetString("Spreadsheet_Functions_IntRate_RedemptionInfo", resourceCulture);

        public static string Spreadsheet_Functions_IntRate_SettlementInfo => ResourceManager.GetString("Spreadsheet_Functions_IntRate_SettlementInfo", resourceCulture);

        public static string Spreadsheet_Functions_Ipmt_FvInfo => ResourceManager.GetString("Spreadsheet_Functions_Ipmt_FvInfo", resourceCulture);

        public static string Spreadsheet_Functions_Ipmt_Info => ResourceManager.GetString("Spreadsheet_Functions_Ipmt_Info", resourceCulture);

        public static string Spreadsheet_Functions_Ipmt_NperInfo => ResourceManager.GetString("Spreadsheet_Functions_Ipmt_NperInfo", resourceCulture);

        public static string Spreadsheet_Functions_Ipmt_PerInfo => ResourceManager.GetString("Spreadsheet_Functions_Ipmt_PerInfo", resourceCulture);

        public static string Spreadsheet_Functions_Ipmt_PvInfo => ResourceManager.GetString("Spreadsheet_Functions_Ipmt_PvInfo", resourceCulture);

        public static string Spreadsheet_Functions_Ipmt_RateInfo => ResourceManager.GetString("Spreadsheet_Functions_Ipmt_RateInfo", resourceCulture);

        public static string Spreadsheet_Functions_Ipmt_TypeInfo => ResourceManager.GetString("Spreadsheet_Functions_Ipmt_TypeInfo", resourceCulture);

        public static string Spreadsheet_Functions_Is_ValueInfo => ResourceManager.GetString("Spreadsheet_Functions_Is_ValueInfo", resourceCulture);

        public static string Spreadsheet_Functions_IsBlank_Info => ResourceManager.GetString("Spreadsheet_Functions_IsBlank_Info", resourceCulture);

        public static string Spreadsheet_Functions_IsBlank_ValueInfo => ResourceManager.GetString("Spreadsheet_Functions_IsBlank_ValueInfo", resourceCulture);

        public static string Spreadsheet_Functions_IsErr_Info => ResourceManager.GetString("Spreadsheet_Functions_IsErr_Info", resourceCulture);

        public static string Spreadsheet_Functions_IsErr_ValueInfo => ResourceManager.GetString("Spreadsheet_Functions_IsErr_ValueInfo", resourceCulture);

        public static string Spreadsheet_Functions_IsError_Info => ResourceManager.GetString("Spreadsheet_Functions_IsError_Info", resourceCulture);

        public static string Spreadsheet_Functions_IsEven_Info => ResourceManager.GetString("Spreadsheet_Functions_IsEven_Info", resourceCulture);

        public static string Spreadsheet_Functions_IsEven_NumberInfo => ResourceManager.GetString("Spreadsheet_Functions_IsEven_NumberInfo", resourceCulture);
    }
}
