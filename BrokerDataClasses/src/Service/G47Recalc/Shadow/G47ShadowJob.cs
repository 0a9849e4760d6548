using System;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Задание теневого пересчёта (job.json): документ, снятый для сверки старого и нового механизмов.
    /// </summary>
    public class G47ShadowJob
    {
        public Guid JobId { get; set; }

        public DateTime CapturedAt { get; set; }

        /// <summary>Вид документа: GTD, KDT, KDTKTS, KTS.</summary>
        public string DocKind { get; set; }

        public Guid DocId { get; set; }

        /// <summary>ДТ, к которой относится КДТ/КТС.</summary>
        public Guid DtId { get; set; }

        /// <summary>Товаров в документе при снятии.</summary>
        public int Goods { get; set; }

        /// <summary>Разрешена сверка режима B (повтор пересчётов из журнала документа).</summary>
        public bool ModeB { get; set; }

        /// <summary>Не брать в работу раньше этого времени (null - сразу).</summary>
        public DateTime? NotBefore { get; set; }

        public DateTime? TakenAt { get; set; }

        /// <summary>Сколько раз задание бралось в работу.</summary>
        public int Attempts { get; set; }

        /// <summary>Файл ДТ задания в его каталоге (null - ДТ нет).</summary>
        public string DtXmlFile { get; set; }
    }
}
