/*
 * Numbers the rows of the general expense table from 0 to 14 in box order. The Description labels
 * begin with the box number, and every alias below shares a value with one of the first fifteen
 * names. Because values repeat, ToString on a value may return any of its names, and a switch can
 * take only one name per value.
 */
using System.ComponentModel;

namespace BrokerDataClasses
{
    /// <summary>
    /// Строка общей таблицы расходов: начисления и вычеты граф 13-24 ДТС-1 (по порядку граф; Gr*,
    /// TC* и TD* - те же строки под именами граф, начислений и вычетов).
    /// </summary>
    public enum ChargesAndDeductionsType
    {
        [Description("13а Акцизы")]
        ExciseTax = 0,
        [Description("13б НДС")]
        Vat = 1,
        [Description("14а Государственная пошлина")]
        StateDuty = 2,
        [Description("14б Таможенная пошлина")]
        CustomDuty = 3,
        [Description("14в Антидемпинговая пошлина")]
        AntidumpingDuty = 4,
        [Description("14г Специальная пошлина")]
        SpecialDuty = 5,
        [Description("15 Таможенный сбор")]
        CustomsFee = 6,
        [Description("16 Специальные комиссионные")]
        SpecialCommission = 7,
        [Description("17 Прочие начисления")]
        OtherCharges = 8,
        [Description("18 Проценты за кредит")]
        InterestRateFee = 9,
        [Description("19 Пени и штрафы")]
        PenaltyPenalties = 10,
        /// <summary>
        /// There is no box 20 row, so value 11 follows box 19 (10) directly and belongs to box 21.
        /// </summary>
        [Description("21 Стоимость потреблённых услуг")]
        ValueConsumedServices = 11,
        [Description("22 Прочие вычеты")]
        OtherDeductions = 12,
        [Description("23 Окончательный платёж")]
        FinalPayment = 13,
        [Description("24 НДС (не определён)")]
        VatUndefined = 14,

        /// <summary>
        /// Gr names spell out the box and its letter, so Gr14_v is box 14в; as aliases they compare
        /// equal to the main names, for example Gr14_b == CustomDuty == 3.
        /// </summary>
        Gr13_a = ExciseTax,
        Gr13_b = Vat,
        Gr14_a = StateDuty,
        Gr14_b = CustomDuty,
        Gr14_v = AntidumpingDuty,
        Gr14_g = SpecialDuty,
        Gr15 = CustomsFee,
        Gr16 = SpecialCommission,
        Gr17 = OtherCharges,
        Gr18 = InterestRateFee,
        Gr19 = PenaltyPenalties,
        Gr21 = ValueConsumedServices,
        Gr22 = OtherDeductions,
        Gr23 = FinalPayment,
        Gr24 = VatUndefined,

        /// <summary>
        /// TC through TC_8 cover values 0 to 8 (boxes 13 to 17), and TD through TD_5 cover values 9
        /// to 14 (boxes 18 to 24).
        /// </summary>
        TC = ExciseTax,
        TC_1 = Vat,
        TC_2 = StateDuty,
        TC_3 = CustomDuty,
        TC_4 = AntidumpingDuty,
        TC_5 = SpecialDuty,
        TC_6 = CustomsFee,
        TC_7 = SpecialCommission,
        TC_8 = OtherCharges,
        TD = InterestRateFee,
        TD_1 = PenaltyPenalties,
        TD_2 = ValueConsumedServices,
        TD_3 = OtherDeductions,
        TD_4 = FinalPayment,
        TD_5 = VatUndefined,
    }
}
