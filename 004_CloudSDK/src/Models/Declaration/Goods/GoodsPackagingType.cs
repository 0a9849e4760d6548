using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Cloud.SDK.Models.Declaration.Goods
{
    [GeneratedCode("xsd", "4.6.1055.0")]
    [Serializable]
    [XmlType(AnonymousType = true)]
    public class GoodsPackagingType
    {
        private PackingInformationType[] packingInformationField;

        private string displayPackingInformationField;

        private PackingInformationType[] palleteInformationField;

        private string displayPalleteInformationField;

        private PackingInformationType[] unitPackInfoField;

        private string displayUnitPackInfoField;

        private PackingInformationType[] cargoInfoField;

        private string displayCargoInfoField;

        public string PakageTypeCode { get; set; }

        public int PakageQuantity { get; set; }

        public int PakagePartQuantity { get; set; }

        public string RBCargoKind { get; set; }

        public string PackageCode { get; set; }

        [XmlArrayItem("PackagingInformation", IsNullable = false)]
        public PackingInformationType[] PackingInformation
        {
            get
            {
                return this.packingInformationField;
            }
            set
            {
                this.packingInformationField = value;
            }
        }

        public string DisplayPackingInformation
        {
            get
            {
                return this.displayPackingInformationField;
            }
            set
            {
                this.displayPackingInformationField = value;
            }
        }

        [XmlArrayItem("PalleteInformationRecordType2", IsNullable = false)]
        public PackingInformationType[] PalleteInformation
        {
            get
            {
                return this.palleteInformationField;
            }
            set
            {
                this.palleteInformationField = value;
            }
        }

        public string DisplayPalleteInformation
        {
            get
            {
                return this.displayPalleteInformationField;
            }
            set
            {
                this.displayPalleteInformationField = value;
            }
        }

        [XmlArrayItem("UnitPackingInformationRecordType3", IsNullable = false)]
        public PackingInformationType[] UnitPackInfo
        {
            get
            {
                return this.unitPackInfoField;
            }
            set
            {
                this.unitPackInfoField = value;
            }
        }

        public string DisplayUnitPackInfo
        {
            get
            {
                return this.displayUnitPackInfoField;
            }
            set
            {
                this.displayUnitPackInfoField = value;
            }
        }

        [XmlArrayItem("CargoInfo", IsNullable = false)]
        public PackingInformationType[] CargoInfo
        {
            get
            {
                return this.cargoInfoField;
            }
            set
            {
                this.cargoInfoField = value;
            }
        }

        public string DisplayCargoInfo
        {
            get
            {
                return this.displayCargoInfoField;
            }
            set
            {
                this.displayCargoInfoField = value;
            }
        }
    }
}
