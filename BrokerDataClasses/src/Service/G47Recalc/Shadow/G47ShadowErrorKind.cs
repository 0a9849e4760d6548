using System.ComponentModel;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Вид ошибки сверки; текст Description входит в подпись ошибки (G47ShadowSignature.EnumValue).
    /// </summary>
    public enum G47ShadowErrorKind
    {
        [Description("diff")]
        Diff,

        [Description("exception")]
        Exception
    }
}
