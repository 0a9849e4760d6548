using System;
using System.Linq;
using System.Text;
using System.Xml;
using Core;
using Sector.Core;

namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        public KTS2()
        {
        }

        /// <summary>
        /// КТС документа owner; progress - ход загрузки.
        /// </summary>
        public KTS2(SaveObject owner, IProgress progress)
            : this()
        {
            MainObject = owner;
        }

        [NeedSave]
        public Guid ID { get; set; }

        public void DoSerialize(StringBuilder text)
        {
            text.Append(DocumentXml.Build(this));
        }

        /// <summary>
        /// Заполняет КТС из узла файла (его элементы - XML документа); товары принадлежат ей, как товары ДТ.
        /// </summary>
        public void LoadFromXmlNode(XmlNode node)
        {
            DocumentXml.Load(this, node.InnerXml);
            GTD.LinkLoadedGoodys(this, Goodys.Concat(ListGoodys), TableCosts);
        }
    }
}
