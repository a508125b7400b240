using System;
using System.Collections.Generic;
using System.Windows.Forms;

#pragma warning disable SYSLIB0050

namespace Structure
{
    /// <summary>
    /// This class is used for reporting the results of checking procedures 
    /// throughout the system.
    /// </summary>
    [Serializable]
    public class CheckInfo
    {
        /// <summary>
        /// Because the class is [Serializable], every field is written when it is serialized,
        /// including AdditionalInfo and IncorrectNodes. A non-serializable AdditionalInfo value
        /// makes binary serialization fail.
        /// </summary>
        private object m_AdditionalInfo;
        private string m_Details;
        private string m_Message;
        private string m_Name;
        /// <summary>
        /// Defaults to false, so a new CheckInfo reports a failed check until Result is set.
        /// </summary>
        private bool m_Result;
        private string m_Suggestions;

        /// <summary>
        /// The result of the check. True means "OK", false means "Incorrect".
        /// </summary>
        public bool Result { get => m_Result; set => m_Result = value; }

        /// <summary>
        /// The name of the check that generated this result.
        /// </summary>
        public string Name { get => m_Name; set => m_Name = value; }

        /// <summary>
        /// The details of the check result.
        /// </summary>
        public string Details { get => m_Details; set => m_Details = value; }

        /// <summary>
        /// More detailled information about the check, ready for display to a user.
        /// </summary>
        public string Message { get => m_Message; set => m_Message = value; }

        /// <summary>
        /// Suggestions on how to resolve the check error. Only relevant if Result is set to false.
        /// </summary>
        public string Suggestions { get => m_Suggestions; set => m_Suggestions = value; }

        /// <summary>
        /// Additional information about the check result. Can be used to transfer some arbitrary data.
        /// </summary>
        public object AdditionalInfo { get => m_AdditionalInfo; set => m_AdditionalInfo = value; }


        /// <summary>
        /// List of incorrect nodes that caused the check to fail. Only relevant if Result is set to false. 
        /// Can be used to highlight the offending nodes in a navigation control.
        /// </summary>
        public List<TreeNode> IncorrectNodes = new List<TreeNode>();
    }
}
