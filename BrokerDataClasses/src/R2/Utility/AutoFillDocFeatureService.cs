using System;
using System.Linq;
using System.Threading.Tasks;

namespace BrokerDataClasses.R2.Utility
{
    /// <summary>
    /// Признак представления документа (G44_Data.PriznacDocNum) всем документам графы 44 всех товаров ДТ:
    /// заполнить незаполненные, очистить или поставить выбранный. О каждом товаре сообщает прогресс
    /// (процент выполненного); действие сообщения пересчитывает текст графы 44 товара.
    /// </summary>
    public partial class AutoFillDocFeatureService
    {
        /// <summary>
        /// Признак, который автозаполнение ставит документам без признака: "документ представлен".
        /// </summary>
        public const int DefaultDocFeature = 1;

        private readonly GTD fGtd;

        private readonly IProgress<ProgressInfo<double, Action>> fProgress;

        public AutoFillDocFeatureService(GTD gtd, IProgress<ProgressInfo<double, Action>> progress)
        {
            fGtd = gtd;
            fProgress = progress;
        }

        public Task AutoFillDocFeatureAsync()
        {
            return Run(data =>
            {
                if (data.PriznacDocNum == 0)
                {
                    data.PriznacDocNum = DefaultDocFeature;
                }
            });
        }

        public Task AutoClearAsync()
        {
            return Run(data => data.PriznacDocNum = 0);
        }

        public Task SetDocFeatureAsync(int code)
        {
            return Run(data => data.PriznacDocNum = code);
        }

        private Task Run(Action<G44_Data> change)
        {
            return Task.Run(() =>
            {
                GTDGoody[] goodys = fGtd.Goodys.Concat(fGtd.ListGoodys).ToArray();
                for (int i = 0; i < goodys.Length; i++)
                {
                    G44 g44 = goodys[i].g44;
                    foreach (G44_Data data in g44.List.Where(d => !d.IsLogicalEmpty))
                    {
                        change(data);
                    }
                    fProgress?.Report(new ProgressInfo<double, Action>((i + 1) * 100.0 / goodys.Length, g44.ReCalcStringValue));
                }
            });
        }
    }
}
