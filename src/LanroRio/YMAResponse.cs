/*
 * Carries response data in public fields: XML text, an XmlDocument, and error and focus strings.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace LanroRio
{
    public class YMAResponse
    {
        public String xml = null;
        public String systemError = null;
        public String appError = null;
        public String focusField = null;
        public String appErrorType = null;
        public XmlDocument xmlDoc = null;

        /// <summary>
        /// Leaves every field null until a caller assigns it.
        /// </summary>
        public YMAResponse()
        {
        }
    }//end of YMAResponse
}//end of namespace LanroRio
