using System.ComponentModel;

namespace Broker.GTD.R2.G31Components.ViewModels;

/// <summary>
/// Values start at 1, so the default zero matches no detail type; each member's Description holds
/// the text shown to the user, which must stay in step with its summary.
/// </summary>
public enum ProcessingGoodyDetalizationType
{
  /// <summary>
  /// Группа ТН ВЭД, соответствующая произведенному товару [графа 31.3].
  /// </summary>
  [Description(@"Группа ТН ВЭД, соответствующая произведенному товару [графа 31.3].")]
  ProcessingProduct = 1,

  /// <summary>
  /// Группа ТН ВЭД, соответствующая полученным остаткам сырья, материалов, комплектующих происхождением из ЕАЭС [графа 31.1].
  /// </summary>
  [Description(@"Группа ТН ВЭД, соответствующая полученным остаткам сырья, материалов, комплектующих происхождением из ЕАЭС [графа 31.1].")]
  ProcessingRemains = 2,

  /// <summary>
  /// Группа ТН ВЭД, соответствующая полученным отходам происхождением из ЕАЭС [графа 31.2].
  /// </summary>
  [Description(@"Группа ТН ВЭД, соответствующая полученным отходам происхождением из ЕАЭС [графа 31.2].")]
  ProcessingWaste = 3
}
