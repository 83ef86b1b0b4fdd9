/*
 * Holds one shared ring of ten XML screen documents; a push empties whatever document it
 * overwrites, and a pop empties the top screen and returns the one beneath it.
 */
using System.Xml;
using System.Windows.Forms;


namespace LanroRio
{
	public class YMAScreenStack
	{
		private YMAScreenStack()
		{
			currentPosition = -1;
			for (int i=0;i<YMA_RINGBUFFER_SIZE;i++)
				ringBuffer[i] = null;
		}

		public static YMAScreenStack GetInstance() { return screenStack; }
		public void PushScreen(XmlDocument xmlDoc)
		{
			// Wraps 9 to 0, so the eleventh push reuses slot 0.
			currentPosition++;
			if(currentPosition >= YMA_RINGBUFFER_SIZE)
				currentPosition = 0;

			XmlDocument localXmlDoc = ringBuffer[currentPosition];
			if(localXmlDoc != null)
				localXmlDoc.RemoveAll();

			ringBuffer[currentPosition] = xmlDoc;
		}

		public XmlDocument PopScreen()
		{
			XmlDocument localXmlDoc = null;
			localXmlDoc = ringBuffer[currentPosition];
			localXmlDoc.RemoveAll();
			ringBuffer[currentPosition] = null;

			currentPosition--;
			if(currentPosition < 0)
				currentPosition = currentPosition + YMA_RINGBUFFER_SIZE;

			// This document also leaves the ring, so the position ends two below where it started.
			localXmlDoc = ringBuffer[currentPosition];	
			ringBuffer[currentPosition] = null;
			
			currentPosition--;
			if(currentPosition < 0)
				currentPosition = currentPosition + YMA_RINGBUFFER_SIZE;

			return localXmlDoc;
		}

		public int GetCurrentPosition() { return currentPosition; }

		// Declarations
		private static int YMA_RINGBUFFER_SIZE = 10;
		/// <summary>
		/// Stays after the size field: static initializers run in text order, so otherwise the
		/// array would have length 0.
		/// </summary>
		private static YMAScreenStack screenStack = new YMAScreenStack();

		private int currentPosition = -1;
		private XmlDocument[] ringBuffer = new XmlDocument[YMA_RINGBUFFER_SIZE];
	}
}
