/*
 * Carries a single PartNo string value.
 */
using System;

namespace DravoLio.Views.Pojo
{
    public class MessagePojo
    {
        public String PartNo { get; set; }
    }
}
