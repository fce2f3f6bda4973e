/*
 * Maps an XML element whose repeated "eti" children become Items, alongside a ContentsRevision
 * attribute.
 */
namespace SyriRio.Dvr.Event.Xml
{
    using System.Xml.Serialization;
    using System.Collections.Generic;
    
    public class EventTagList {

        public EventTagList() {
            // Items starts empty, so an element without "eti" children yields an empty list rather
            // than null.
            this.Items = new List<EventTagItem>();
        }

        [XmlAttributeAttribute("ContentsRevision")]
        public string ContentsRevision {
            get;
            set;
        }

        [XmlElementAttribute("eti")]
        public List<EventTagItem> Items
        {
            get;
            set;
        }
        
        /// <summary>
        /// Catches attributes not mapped above, so serializing again writes them back.
        /// </summary>
        [XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] UnknownXmlAttributes {
            get;
            set;
        }
    }
}
