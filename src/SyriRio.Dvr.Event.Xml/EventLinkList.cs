/*
 * Serializes the ids of linked recording events as repeated link elements under a link-list root;
 * the list starts empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SyriRio.Dvr.Event.Xml
{
    [XmlRoot("link-list")]
    public class EventLinkList
    {
        public EventLinkList()
        {
            Items = new List<EventLink>();
        }

        [XmlElement("link")]
        public List<EventLink> Items { get; set; }
    }
}
