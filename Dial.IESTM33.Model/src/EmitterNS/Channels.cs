/*
 * Holds an optional channel count and a list of channel multiplier entries, and uses its
 * ShouldSerialize methods to have XmlSerializer omit either one when it carries no value.
 */
using Dial.IESTM33.Model.IESTM.EmitterNS.ChannelsNS;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS
{
    public class Channels
    {
        private int? _numChannels;
        private List<ChannelsNS.ChannelMult> _channelMult;

        public Channels()
        {
            _channelMult = new List<ChannelsNS.ChannelMult>();
        }

        /// <summary>
        /// NumChannels is written only when it has a value; null leaves the element out.
        /// </summary>
        public bool ShouldSerializeNumChannels()
        {
            return NumChannels != null;
        }

        public int? NumChannels
        {
            get
            {
                return _numChannels;
            }
            set
            {
                _numChannels = value;
            }
        }

        public bool ShouldSerializeChannelMult()
        {
            return ChannelMult.Any();
        }

        /// <summary>
        /// Each multiplier becomes its own ChannelMult element with no wrapper, and
        /// ShouldSerializeChannelMult drops them all when the list is empty.
        /// </summary>
        [XmlElement("ChannelMult", typeof(ChannelsNS.ChannelMult))]
        public List<ChannelsNS.ChannelMult> ChannelMult
        {
            get
            {
                return this._channelMult;
            }
            set
            {
                this._channelMult = value;
            }
        }
    }
}
