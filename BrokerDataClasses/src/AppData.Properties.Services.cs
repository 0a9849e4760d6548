namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class TipsProperty
            {
                /// <summary>
                /// Предлагать пройти опрос КГД (окно опроса), пока пользователь не откажется.
                /// </summary>
                public static bool IsKgdSurveyOfferVisible { get; set; } = true;
            }

            public static partial class DTProperty
            {
                /// <summary>
                /// Маска описания товара в уведомлении (окно выбора форматов уведомления).
                /// </summary>
                public static string OpisMask { get; set; } = string.Empty;
            }
        }
    }
}
