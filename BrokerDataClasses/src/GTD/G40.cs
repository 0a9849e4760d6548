/*
 * Box 40 keeps its preceding documents in a BindingList, so bound editors see additions and
 * removals.
 */
using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 40: предшествующие документы.
    /// </summary>
    public partial class G40
    {
        public System.ComponentModel.BindingList<DocG40> List { get; set; } = new System.ComponentModel.BindingList<DocG40>();
    }
}
