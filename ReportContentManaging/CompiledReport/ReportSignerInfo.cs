/*
 * Holds a signer description and its validity period as XML attributes, and formats them for
 * display.
 */
using System.Xml.Serialization;
using System;

namespace ReportContentManaging.CompiledReport
{
    public class ReportSignerInfo
	{
        private string _singerInfoString = string.Empty;
        /// <summary>
        /// DateTime.MinValue marks an unset date here.
        /// </summary>
        private DateTime _notValidBefore = DateTime.MinValue;
        private DateTime _notValidAfter = DateTime.MinValue;

        [XmlAttribute]
		public string SingerInfoString
		{
			get { return _singerInfoString; }
			set { _singerInfoString = value; }
		}

		[XmlAttribute]
		public DateTime NotValidBefore
		{
			get { return _notValidBefore; }
			set { _notValidBefore = value; }
		}

		[XmlAttribute]
		public DateTime NotValidAfter
		{
			get { return _notValidAfter; }
			set { _notValidAfter = value; }
		}

		public override string ToString()
		{
            string s = string.Empty;
            // The validity line is added only when both dates are set; if either is still
            // MinValue, ToString returns just SingerInfoString.
            if (NotValidBefore != DateTime.MinValue && NotValidAfter != DateTime.MinValue)
                s = Environment.NewLine + "Действителен с " + NotValidBefore.ToShortDateString() + " по " + NotValidAfter.ToShortDateString();
            return SingerInfoString + s;
		}
	}
}
