using System;
using System.Collections.Generic;
using MileLio.Entities;

namespace MileLio.Commons.UI.BaseWindows
{
    /// <summary>
    /// The rows that a search of an EntitySelection returned.
    /// </summary>
    public class EntitySelectionSearchExecutedArgs : EventArgs
    {
        public List<EntitySelectionData> Result { get; set; }
    }
}
