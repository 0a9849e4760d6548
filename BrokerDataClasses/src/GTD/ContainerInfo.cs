/*
 * Stores one container of a goods item: a number, three codes and a full-load flag. The code
 * setters raise PropertyChanged only when the new string differs from the stored one, while the
 * number and the flag notify nothing.
 */
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Контейнер товара (графа 31): номер, коды типа, длины и ширины/высоты, признак полной
    /// загрузки. Смена кодов сообщается через PropertyChanged. MainObject - товар.
    /// </summary>
    public class ContainerInfo : SaveObject
    {
        /// <summary>
        /// Backing fields for the notifying code properties; they start as null.
        /// </summary>
        private string fContainerTypeCode;
        private string fContainerLengthCode;
        private string fContainerWidthHeightCode;

        public ContainerInfo()
        {
        }

        /// <summary>
        /// Links the container to its owner through MainObject; the parameterless constructor
        /// leaves MainObject unset.
        /// </summary>
        public ContainerInfo(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string ContainerNumber { get; set; }

        public string ContainerTypeCode
        {
            get { return fContainerTypeCode; }
            set
            {
                // String equality compares values, and null differs from an empty string: writing
                // "" over null stores it and notifies, while writing the same code again returns
                // without notifying.
                if (fContainerTypeCode == value) return;
                fContainerTypeCode = value;
                DoPropertyChanged(nameof(ContainerTypeCode));
            }
        }

        public string ContainerLengthCode
        {
            get { return fContainerLengthCode; }
            set
            {
                if (fContainerLengthCode == value) return;
                fContainerLengthCode = value;
                DoPropertyChanged(nameof(ContainerLengthCode));
            }
        }

        public string ContainerWidthHeightCode
        {
            get { return fContainerWidthHeightCode; }
            set
            {
                if (fContainerWidthHeightCode == value) return;
                fContainerWidthHeightCode = value;
                DoPropertyChanged(nameof(ContainerWidthHeightCode));
            }
        }

        /// <summary>Полная загрузка контейнера.</summary>
        public bool FullIndicator { get; set; }
    }
}
