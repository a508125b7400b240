using System;

namespace Structure
{
    /// <summary>
    /// One row of the Information table: a typed text or numeric value linked to nodes.
    /// </summary>
    [Serializable]
    public class Information
    {
        public Information()
        {
        }

        public Information(string content)
        {
            Content = content;
        }

        /// <summary>
        /// -1 means not yet stored.
        /// </summary>
        public int ID { get; set; } = -1;

        /// <summary>
        /// 1 when the information type is defined by the program, 0 when defined by the user.
        /// </summary>
        public int DialDefined { get; set; }

        public int InformationTypeID { get; set; }

        public string Content { get; set; }

        public double NumericContent { get; set; }
    }
}
