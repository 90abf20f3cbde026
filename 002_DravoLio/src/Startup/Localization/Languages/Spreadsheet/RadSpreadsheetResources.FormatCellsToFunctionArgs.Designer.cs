namespace DravoLio.Startup.Localization.Languages.Spreadsheet {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class RadSpreadsheetResources {
        
        /// <summary>
        ///   Looks up a localized string similar to Hundredths.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_AsHundredths {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_AsHundredths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quarters.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_AsQuarters {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_AsQuarters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sixteenths.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_AsSixteenths {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_AsSixteenths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tenths.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_AsTenths {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_AsTenths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Category:.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Category {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Category", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Currency.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Currency {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Currency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Currency formats are used for general monetary values. Use accounting formats to align decimal points in a column.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_CurrencyInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_CurrencyInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Custom {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Custom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create a custom number format.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_CustomInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_CustomInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Date {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date formats display date and time serial numbers as date values. Date formats that begin with an asterisk (*) respond to changes in regional date and time settings that are specified for the operating system. Formats without an asterisk are not affected by operating system settings.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_DateInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_DateInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Decimal places:.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_DecimalPlaces {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_DecimalPlaces", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fraction.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Fraction {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Fraction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_General {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_General", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General format cells have no specific number format.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_GeneralInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Header {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locale (location):.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Locale {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Locale", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Negative numbers:.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_NegativeNumbers {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_NegativeNumbers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_None {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Number {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Number", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number formats are used for general display of numbers. Currency and Accounting offer specialized formatting for monetary value.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_NumberInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Percentage.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Percentage {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Percentage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Percentage formats multiply the cell value by 100 and display the result with a percent symbol.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_PercentageInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_PercentageInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sample:.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Sample {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Sample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scientific.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Scientific {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Scientific", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Special.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Special {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Special", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Special formats are useful for tracking list and database values.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_SpecialInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_SpecialInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Symbol:.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Symbol {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Symbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Text {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text format cells are treated as text even when a number is in the cell. The cell is displayed exactly as entered.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_TextInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_TextInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Time {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Time", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time formats display date and time serial numbers as time values. Time formats beginning with an asterisk (*) respond to changes in regional date and time settings that are specified for the operating system. Formats without an asterisk are not affected by operating system settings.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_TimeInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_TimeInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type:.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_Type {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Up to one digit.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_UpToOneDigit {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_UpToOneDigit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Up to three digits.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_UpToThreeDigits {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_UpToThreeDigits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Up to two digits.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_UpToTwoDigits {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_UpToTwoDigits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use 1000 Separator (,).
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Number_UseSeparator {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Number_UseSeparator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Protection.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Protection_Header {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Protection_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locking cells or hiding formulas has no effect unless the sheet is protected. To protect the sheet use the Protect Sheet command (Review ribbon tab).
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Protection_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Protection_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locked.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Protection_Locked {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Protection_Locked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Format Cells.
        /// </summary>
        public static string Spreadsheet_FormatCellsDialog_Text {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCellsDialog_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Size.
        /// </summary>
        public static string Spreadsheet_FormatShapesDialog_Header {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatShapesDialog_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Height.
        /// </summary>
        public static string Spreadsheet_FormatShapesDialog_Height {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatShapesDialog_Height", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lock Aspect Ratio.
        /// </summary>
        public static string Spreadsheet_FormatShapesDialog_LockAspectRatio {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatShapesDialog_LockAspectRatio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Original Height.
        /// </summary>
        public static string Spreadsheet_FormatShapesDialog_OriginalHeight {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatShapesDialog_OriginalHeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Original Size.
        /// </summary>
        public static string Spreadsheet_FormatShapesDialog_OriginalSize {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatShapesDialog_OriginalSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Original Width.
        /// </summary>
        public static string Spreadsheet_FormatShapesDialog_OriginalWidth {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatShapesDialog_OriginalWidth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Relative to original image size.
        /// </summary>
        public static string Spreadsheet_FormatShapesDialog_Relative {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatShapesDialog_Relative", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rotation.
        /// </summary>
        public static string Spreadsheet_FormatShapesDialog_Rotation {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatShapesDialog_Rotation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scale.
        /// </summary>
        public static string Spreadsheet_FormatShapesDialog_Scale {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatShapesDialog_Scale", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Size and Properties.
        /// </summary>
        public static string Spreadsheet_FormatShapesDialog_SizeAndRotate {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatShapesDialog_SizeAndRotate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width.
        /// </summary>
        public static string Spreadsheet_FormatShapesDialog_Width {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatShapesDialog_Width", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the absolute value of a number, a number without its sign..
        /// </summary>
        public static string Spreadsheet_Functions_Abs_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Abs_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The real number of which you want the absolute value..
        /// </summary>
        public static string Spreadsheet_Functions_Abs_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Abs_NumberInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The year basis to be used..
        /// </summary>
        public static string Spreadsheet_Functions_AccrIntM_BasisInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AccrIntM_BasisInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the accrued interest for a security that pays interest at maturity.
        ///Accrued interest is interest that has accumulated since the last interest period or coupon payment.
        ///ACCRINTM calculates the bond interest that has accrued, but which will not be coupon paid until maturity..
        /// </summary>
        public static string Spreadsheet_Functions_AccrIntM_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AccrIntM_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The bond&apos;s issue date..
        /// </summary>
        public static string Spreadsheet_Functions_AccrIntM_IssueInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AccrIntM_IssueInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The bond&apos;s redemption value per 100 face value..
        /// </summary>
        public static string Spreadsheet_Functions_AccrIntM_ParInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AccrIntM_ParInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The bond&apos;s annual coupon rate..
        /// </summary>
        public static string Spreadsheet_Functions_AccrIntM_RateInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AccrIntM_RateInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The bond&apos;s settlement date..
        /// </summary>
        public static string Spreadsheet_Functions_AccrIntM_SettlementInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AccrIntM_SettlementInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the arccosine, or inverse cosine, of a number, in radians, from 0 to pi..
        /// </summary>
        public static string Spreadsheet_Functions_Acos_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Acos_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The cosine of the angle you want, between -1 and 1..
        /// </summary>
        public static string Spreadsheet_Functions_Acos_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Acos_NumberInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the inverse hyperbolic cosine of a number, ranged 0 and positive infinity..
        /// </summary>
        public static string Spreadsheet_Functions_Acosh_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Acosh_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any real number greater than or equal to 1..
        /// </summary>
        public static string Spreadsheet_Functions_Acosh_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Acosh_NumberInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the principal value of the arccotangent, or inverse cotangent, of a number, in radians, ranged 0 to pi..
        /// </summary>
        public static string Spreadsheet_Functions_Acot_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Acot_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The cotangent of the angle you want..
        /// </summary>
        public static string Spreadsheet_Functions_Acot_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Acot_NumberInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the inverse hyperbolic cotangent of a number..
        /// </summary>
        public static string Spreadsheet_Functions_Acoth_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Acoth_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the absolute value of any real number other than 0 and 1.
        ///The absolute value of a number is greater than 1..
        /// </summary>
        public static string Spreadsheet_Functions_Acoth_NumberInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Acoth_NumberInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The year basis to be used..
        /// </summary>
        public static string Spreadsheet_Functions_AmorDegrc_BasisInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorDegrc_BasisInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The cost of the asset..
        /// </summary>
        public static string Spreadsheet_Functions_AmorDegrc_CostInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorDegrc_CostInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The date of the purchase of the asset..
        /// </summary>
        public static string Spreadsheet_Functions_AmorDegrc_DatePurchasedInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorDegrc_DatePurchasedInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The date of the end of the first period..
        /// </summary>
        public static string Spreadsheet_Functions_AmorDegrc_FirstPeriodInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorDegrc_FirstPeriodInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the depreciation for each accounting period..
        /// </summary>
        public static string Spreadsheet_Functions_AmorDegrc_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorDegrc_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The period..
        /// </summary>
        public static string Spreadsheet_Functions_AmorDegrc_PeriodInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorDegrc_PeriodInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The rate of depreciation..
        /// </summary>
        public static string Spreadsheet_Functions_AmorDegrc_RateInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorDegrc_RateInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The salvage value at the end of the life of the asset..
        /// </summary>
        public static string Spreadsheet_Functions_AmorDegrc_SalvageInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorDegrc_SalvageInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The year basis to be used..
        /// </summary>
        public static string Spreadsheet_Functions_AmorLinc_BasisInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorLinc_BasisInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The initial cost of the asset..
        /// </summary>
        public static string Spreadsheet_Functions_AmorLinc_CostInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorLinc_CostInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The date the asset is purchased..
        /// </summary>
        public static string Spreadsheet_Functions_AmorLinc_DatePurchasedInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorLinc_DatePurchasedInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The date of the end of the first period..
        /// </summary>
        public static string Spreadsheet_Functions_AmorLinc_FirstperiodInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorLinc_FirstperiodInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the straite depreciation for each accounting period..
        /// </summary>
        public static string Spreadsheet_Functions_AmorLinc_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorLinc_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The period..
        /// </summary>
        public static string Spreadsheet_Functions_AmorLinc_PeriodInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorLinc_PeriodInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The rate of depreciation..
        /// </summary>
        public static string Spreadsheet_Functions_AmorLinc_RateInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorLinc_RateInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The asset&apos;s salvage balue at the end of its useful life..
        /// </summary>
        public static string Spreadsheet_Functions_AmorLinc_SalvageInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_AmorLinc_SalvageInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns True when all conditions are True. Use logical functions to test statements for conditions..
        /// </summary>
        public static string Spreadsheet_Functions_And_Info {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_And_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Logical1, logical2, ..., logical_n are 1 to 255 conditions you want to test that can evaluate to either True or False. The result is also a logical value..
        /// </summary>
        public static string Spreadsheet_Functions_And_LogicalInfo {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_And_LogicalInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Angle is an angle in radians for which you want the cotangent..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Angle {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Angle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to area_num is a number specifying which area to use (if only one area is specified, then area_num is not required).If area_num is omitted, Microsoft Excel uses area 1..
        /// </summary>
        public static string Spreadsheet_Functions_Args_AreaNum {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_AreaNum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Base is the base to which you want to convert number and is a decimal value from 2 to 36..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Base {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Base", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Basis is the type of day count basis to use. 0 is 30/360, 1 is Actual/actual, 2 is Actual/360, 3 is Actual/365, 4 is European 30/360..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Basis {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Basis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to required is the number of the column in the range to be looked up.
        ///Argument column_num must be greater than or equal to 1 and less than or equal to the number of columns in range..
        /// </summary>
        public static string Spreadsheet_Functions_Args_ColumnNum {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_ColumnNum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The initial cost of the asset. If an asset is acquired in the middle of a billing period, the cost of the asset is pro rated between periods..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Cost {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Cost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The annual coupon rate..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Coupon {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Coupon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The criteria in the form of a number, expression, reference, or text that define which cells will be counted..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Criteria {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Criteria", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the date of the purchase of the asset..
        /// </summary>
        public static string Spreadsheet_Functions_Args_DatePurchased {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_DatePurchased", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to serial_number is the date between January 1st, 1900 and December 31st, 9999..
        /// </summary>
        public static string Spreadsheet_Functions_Args_DateText {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_DateText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the day of the month, a number from 1 to 31..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Day {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Day", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A number expressed as a fraction..
        /// </summary>
        public static string Spreadsheet_Functions_Args_DecimalDollar {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_DecimalDollar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to denominator is the denominator of the fraction..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Denominator {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Denominator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the security&apos;s discount rate..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Discount {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Discount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the number by which to divide number..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Divisor {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Divisor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the effective rate..
        /// </summary>
        public static string Spreadsheet_Functions_Args_EffectRate {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_EffectRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The period when depreciation stops..
        /// </summary>
        public static string Spreadsheet_Functions_Args_EndPeriod {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_EndPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The rate at which the balance declines..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Factor {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Factor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the text you want to find. Use double quotes ("") to match the text exactly, not empty cells. Wildcard characters can be used..
        /// </summary>
        public static string Spreadsheet_Functions_Args_FindText {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_FindText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the security&apos;s first coupon date..
        /// </summary>
        public static string Spreadsheet_Functions_Args_FirstCoupon {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_FirstCoupon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The first period..
        /// </summary>
        public static string Spreadsheet_Functions_Args_FirstPeriod {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_FirstPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fraction_digits is the number of digits to the right of the decimal point in the fraction. The default value is 0..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Fraction {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Fraction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A number expressed as a decimal..
        /// </summary>
        public static string Spreadsheet_Functions_Args_FractionalDollar {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_FractionalDollar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the number of coupon payments per year. For annual payments, frequency = 1; for semiannual, frequency = 2; for quarterly, frequency = 4..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Frequency {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Frequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is an optional text string giving a friendly name for the provided class id..
        /// </summary>
        public static string Spreadsheet_Functions_Args_FriendlyName {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_FriendlyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to from_unit is the unit for the number..
        /// </summary>
        public static string Spreadsheet_Functions_Args_From_unit {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_From_unit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the future value..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Fv {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Fv", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An estimate for the base..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Guess {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Guess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is a number representing the hour, between 0 to 23..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Hour {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Hour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The element to validate. must be a valid IEEE floating point value..
        /// </summary>
        public static string Spreadsheet_Functions_Args_I_num {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_I_num", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to is a number whose floor you want to find..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Inumber {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Inumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to First Number  1 to 255 numbers or names, arrays, or references that contain numbers for which you want the least common denominator..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Inumber1 {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Inumber1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number2  1 to 255 numbers or names, arrays, or references that contain numbers for which you want the least common denominator..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Inumber2 {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Inumber2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the initial investment portion of the condition..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Investment {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Investment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the security&apos;s issue date..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Issue {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Issue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the date of the last interest..
        /// </summary>
        public static string Spreadsheet_Functions_Args_LastInterest {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_LastInterest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The number of periods over which the asset is being depreciated. Life is also referred to as the useful life of an asset..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Life {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Life", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the place in the range of any reference that is to be returned. Link_location can be specified as a text string, like "C:\EXCEL\HTML\NEY.HTM#AUST", or be a data value, type, or reference, under which the hyperlink jump text is displayed in the cell..
        /// </summary>
        public static string Spreadsheet_Functions_Args_LinkLocation {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_LinkLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is any value or expression that can be evaluated to True or False. For example, A1=100 is a logical expression: If the value in cell A1 is equal to 100, the expression evaluates to True; otherwise, the expression evaluates to False. This argument can use any comparison calculation operator..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Logical {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Logical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to logical is any value or expression that can be evaluated to True or False..
        /// </summary>
        public static string Spreadsheet_Functions_Args_LogicalTest {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_LogicalTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the value that you want to look up in the affiliates..
        /// </summary>
        public static string Spreadsheet_Functions_Args_LookupValue {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_LookupValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is a range of cells that is a single row or column..
        /// </summary>
        public static string Spreadsheet_Functions_Args_LookupVector {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_LookupVector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the lower limit..
        /// </summary>
        public static string Spreadsheet_Functions_Args_LowerLimit {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_LowerLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the security&apos;s maturity date..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Maturity {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Maturity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is a number representing the minute, between 0 to 59..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Minute {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Minute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Allowable rounding modes when performing arithmetic operations..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Mode {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to month is the number of the month..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Month {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Month", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the multiple to which you want to round number..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Multiple {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Multiple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The number of cells to be selected..
        /// </summary>
        public static string Spreadsheet_Functions_Args_N {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_N", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the nominal interest rate..
        /// </summary>
        public static string Spreadsheet_Functions_Args_NominalRate {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_NominalRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The number of periods into which the switchover is to be made, such as 8/8, 8/4, or 8/2 for an 8-month amortization..
        /// </summary>
        public static string Spreadsheet_Functions_Args_NoSwitch {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_NoSwitch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the total number of payment periods..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Nper {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Nper", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The number of years over which the asset is being depreciated..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Npery {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Npery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value that will be validate.
        ///The value that will be validate..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Number {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Number", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number1 is 1 to 255 numbers or value reference for which you want the average..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Number1 {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Number1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number2 is 1 to 255 numbers, named ranges, arrays, or references that contain numbers for which you want the greatest common divisor..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Number2 {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Number2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number_chosen is used to determine which value argument to select and must be a number between 1 and 254..
        /// </summary>
        public static string Spreadsheet_Functions_Args_NumberChosen {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_NumberChosen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the number of times to repeat on the string..
        /// </summary>
        public static string Spreadsheet_Functions_Args_NumberTimes {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_NumberTimes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number_digits is the number of digits to which you want to round number..
        /// </summary>
        public static string Spreadsheet_Functions_Args_NumDigits {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_NumDigits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to numerator is a number to be divided by the denominator..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Numerator {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Numerator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the security&apos;s redemption value per 100 face value..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Par {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Par", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Per is the number of periods in a year..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Per {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Per", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The period for which depreciation will be calculated..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Period {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Period", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the number of decimal places..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Places {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Places", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the payment made each period and cannot change over the life of the annuity..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Pmt {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Pmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the power to which you want to raise base..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Power {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Power", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the security&apos;s redemption value..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Pr {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Pr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the present value..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Pv {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Pv", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is multiple ranges and should be enclosed in another pair of parentheses. The selection applied will be the union of all these ranges..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Range {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Range", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the interest rate per period..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Rate {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Rate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is any real number that you want to round down to an integer..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Real_num {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Real_num", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is the security&apos;s redemption value per $100 face value..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Redemption {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Redemption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is a referance to a cell or range of cells for which you want to return values..
        /// </summary>
        public static string Spreadsheet_Functions_Args_Reference {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_Reference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is a range of cells that contains only one row or column..
        /// </summary>
        public static string Spreadsheet_Functions_Args_ResultVector {
            get {
                return ResourceManager.GetString("Spreadsheet_Functions_Args_ResultVector", resourceCulture);
            }
        }
    }
}
