/*
 * Declares one flat list of named identifiers whose integer values follow declaration order,
 * broken by two explicit anchors. Members start at 0 and count up by one. TD_from_DT_cutG31
 * restarts the count at 250 and IsCalcFromG40 restarts it at 340, which leaves 153 to 249 and 331
 * to 339 unassigned. No other member has an explicit value, so a member's number depends on its
 * position within its run, and anything that keeps these values as integers depends on the current
 * order.
 */
namespace Cloud.SDK.Enums
{
    /// <summary>
    /// The underlying type is int by default. Casting an int that falls in one of the gaps gives a
    /// value with no named member, and Enum.IsDefined returns false for it.
    /// </summary>
    public enum PropertyIdentifierEnum
    {
        /// <summary>
        /// First implicit member, with value 0. Its run ends with TransitionPeriodDateMDP3 at 152,
        /// so inserting a member anywhere in the run renumbers every later member of that run.
        /// </summary>
        G47SborOsn,

        G47SborDop,

        G47SborCurrency,

        G47SborPersent,

        G47SborMethod,

        G47AutoCalc,

        G47PrintSborOnMainPage,

        G47NDS,

        G47NDS2011,

        G47RateTemporaryImportation,

        GeneralRoundBigParty,

        GeneralDecimalsWeight,

        GeneralDecimalsCosts,

        G47CalcRevisionPercent,

        DefaultLanguage,

        AutoSave,

        AutoSaveInterval,

        CustomsDelegateID,

        PrintGA,

        ElCopyPath,

        ProtectedLabelCode,

        PrintNumID,

        AllowPrefixCustomsCode,

        CopyPreferencyMode,

        TransitionPeriodDateDT,

        TransitionPeriodDateTD,

        G44CopySpravName,

        CBSupplierID,

        CBPaymentPurpose,

        CBSupplierChief,

        CBSupplierAccountant,

        CBSupplierAgent,

        CBSupplierAgentPost,

        CBConsignorID,

        CBCurrencyRate,

        CBPaymentType,

        CBActPrefix,

        CBActSN,

        CBSvidetelstvoNDS,

        G54FirstName,

        G54LastName,

        G54Surname,

        G54Position,

        G54Phone,

        G54IdentityDocCode,

        G54IdentityDocName,

        G54IdentityDocNumber,

        G54IdentityDocSeries,

        G54IdentityDocDate,

        G54CredentialsName,

        G54CredentialsNumber,

        G54CredentialsDate,

        G54CredentialsEndDate,

        G54IdentityDocOrganization,

        G50FirstName,

        G50LastName,

        G50Surname,

        G50Position,

        G50Phone,

        G50IdentityDocCode,

        G50IdentityDocName,

        G50IdentityDocNumber,

        G50IdentityDocSeries,

        G50IdentityDocDate,

        G50CredentialsName,

        G50CredentialsNumber,

        G50CredentialsDate,

        G50CredentialsEndDate,

        G50IdentityDocOrganization,

        CBFIOIspolnitel,

        RoundIntermediateCosts,

        RoundFinalResult,

        RoundGB,

        RoundG47Payment,

        RoundG47TaxBase,

        DisableDeltaTableCosts,

        DisableDeltaCosts,

        RoundPayments,

        RoundG12,

        CalcStatCost,

        DateFormatgB,

        /// <summary>
        /// Enum.Parse matches names case-sensitively unless ignoreCase is passed. This matters for
        /// mixed-case names such as g47Print0 and SHOWALTTIP.
        /// </summary>
        g47Print0,

        g47SpecRount,

        g35_38Print0,

        NumNakl,

        EnableBlurEffect,

        TDPrintBIN_ITN,

        TransitionPeriodDateMDP,

        SectorVEDTorgName,

        SectorVEDNotClear44,

        PrintGBWithoutPoints,

        EnabledFLKMergedKTS,

        EnabledFLKMergedKDT,

        TDVisible34And37,

        TDPrint34,

        TDPrint37,

        PrintG40Num,

        G31NotCopyTnvedName,

        GBSposobPlatezha,

        TransitionPeriodDateDTS2,

        CountryProgram,

        G18PrintPovtorTS,

        TransitionPeriodDateKDT2,

        PrintFullNameTDG28,

        PrintFullNameTDG50,

        PrintInfoPack,

        TransitionPeriodDateDT2,

        GB_BinFromGrafa,

        PrintEIostatok,

        /// <summary>
        /// Worked position: counting two source lines per member from G47SborOsn, RoundMode is the
        /// 110th member and so has value 109.
        /// </summary>
        RoundMode,

        TransitionPeriodDTCompleate,

        TransitionPeriodDateDTS1_2,

        G47Proc77,

        G47Proc78,

        OpisDocsTD_printCode,

        OpisDocsTD_printNumTD,

        OpisDocsTD_printNamePerevozchik,

        OpisDocsTD_printNameAdressDeclaranta,

        OpisDocsTD_printFIOpodaushego,

        PrintG33C,

        QuntityNullsPrintG47,

        Print_G12_22_42_45_46_Nulls,

        G47_peni_rate,

        G47_peni_coefcratnosti,

        QuntityNullsPrintG47_penirate,

        G31_2_print_two_codes_NA,

        G31ExpandDescriptionTnved,

        KDT_G35_Null,

        KDT_G38_Null,

        DT_G45_exp10_Null,

        DT_G12_exp10_Null,

        reportGoodsUnloading,

        DT_G28_uslCost,

        CBAuthorizedParty,

        IsMakeReservCopy,

        PathToReservCopy,

        DaysKeepingofReservCopy,

        CBselectedTemplateProperty,

        CBselectedActFormProperty,

        CBPositionIspolnitelProperty,

        G47NDS_YNfromZN,

        ShowLabelInDT,

        PrintG54date_ondopDt,

        KTS_G12_Null,

        ReportTDTransportPrintVesselID,

        KTS_G45_Null,

        DT_Declarant_fiz_ur_lico_avtoselector,

        ITNStartDateProperty,

        DescrToG31,

        CBselectedR1HeaderPropery,

        TransitionPeriodDateDT3,

        TransitionPeriodDateTD3,

        /// <summary>
        /// Last member of the first run, with value 152. Adding more than 97 members before it
        /// would push later ones to 250 and above. C# allows two names to share a value, so
        /// TD_from_DT_cutG31 would then alias another member.
        /// </summary>
        TransitionPeriodDateMDP3,

        /// <summary>
        /// The explicit 250 fixes this member however many members come before it.
        /// </summary>
        TD_from_DT_cutG31 = 250,

        /// <summary>
        /// Value 251, the first implicit member after the anchor.
        /// </summary>
        NewCurrencySpr,

        NewCurrencySpr_autoUpadate,

        CBExtendedTepmlatesProperty,

        TD_G35G38Nulls,

        TransitionPeriodDateKDTKTS,

        TransitionPeriodDateKDTKTS_testChecker,

        TransitionPeriodDateDT4,

        TransitionPeriodDateTD4,

        TransitionPeriodDateMDP4,

        SHOWALTTIP,

        TransitionPeriodDateSprG31,

        StartDateTimeOfUseRestrictionSign,

        TransitionPeriodDateDT5,

        TransitionPeriodDateTD5,

        TransitionPeriodDateMDP5,

        ActDoneFill,

        DutyDef,

        NDS_su_Def,

        Print458,

        Hide_KTS,

        NDSwithOP_to_GB,

        DontShowBackUpOneMonth,

        TransitionPeriodDateDT_5_8_0,

        TransitionPeriodDateTD_5_8_0,

        TransitionPeriodDateMDP_5_8_0,

        MPP_stationDef,

        g35_allowZero,

        g38_allowZero,

        VTODate,

        TransitionPeriodDateDT_5_10_0,

        TransitionPeriodDateMDP_5_10_0,

        TransitionPeriodDateTD_5_10_0,

        PrevProtectedLabelCode,

        PathESF,

        ShowKDTCahngeCodes,

        Duty_su_Def,

        DutywithOP_to_GB,

        Svidetelstvo_seriya,

        Svidetelstvo_numNDS,

        SvidetelstvoDate,

        ShowMSG_SvidetelstvoIsNull,

        PrintAct,

        showMsg_VTOgoodys,

        TransitionPeriodDateTD_5_11_0,

        TransitionPeriodDateDT_5_11_0,

        NDSNI_Secondline,

        ZamenaKovichek,

        OpisMask,

        Printg31_1_decriptionAgain,

        RoundSbor,

        TransitionPeriodDateDT_5_12_0,

        TransitionPeriodDateTD_5_12_0,

        PrintBIN_fromG14,

        g40_sumgCustomCost,

        g40_1_sumgCustomCost,

        g40_2_sumgCustomCost,

        g40_3_sumgCustomCost,

        Toolbar_items,

        PrintSumNulls,

        IsCheckedInfolistPrint,

        UseASYCUDA_FLC,

        DublirovatNaimenovanieRasformirovanih,

        UnloadG31ListDescription,

        Clear45_12_43,

        CalcNDS_priYN,

        DT_SendToEl_OldNTR,

        TransferCostLorlavio,

        Title_index,

        PGCPaymentsRoundMode,

        UseYN_duty_filter,

        UseYN_nds_filter,

        DateTimeOtrRoundAstanaDateTime,

        UseVTO_filter,

        GB_razdelitel,

        IsClearG41FromG7,

        G44_CodesToCopy,

        UseYN_sbor_filter,

        IsPrintMark,

        IsPrintModel,

        /// <summary>
        /// Last member of the second run: 251 plus 79 steps gives 330, which leaves a gap before
        /// IsCalcFromG40.
        /// </summary>
        G47_IsNDS8,

        /// <summary>
        /// The explicit 340 anchors the third run. Changes to the second run do not move this
        /// member or the ones after it unless that run grows past 339.
        /// </summary>
        IsCalcFromG40 = 340,

        Printg18g31_3_OnInfoList,

        IsClearG31FromG47,

        G54INNDeclarant,

        G50INNDeclarant,

        AllowLowerCase,

        PrintG31_1ByTemplate,

        ExportMotoToElCopyAsListGoodys,

        MotoTNVEDCodeAsListGoodysMask,

        G44CopyFullyEqualDocumentsToOtherGoodys,

        Clear45_12,

        TableCostRoundMode,

        PaymentsReportPutFirstLineOfPayment,

        TDWithoutMarks1_of_packages,

        G40ReportOnlyWithFilledG40,

        CBPrintR1WithNdsTemplateProperty,

        ExtendStreetHouse,

        /// <summary>
        /// Last member, with value 357 (341 plus 16). Appending after it adds a member without
        /// renumbering any existing one.
        /// </summary>
        ExportAutomobileWithList
    }
}
