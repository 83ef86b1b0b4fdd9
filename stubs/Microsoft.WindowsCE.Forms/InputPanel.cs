// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the soft input panel of a
// Windows CE device, which is not to be had off the device. The client only
// creates it when sipEnabled is set; the panel itself shows nothing here.
namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		public InputPanel()
		{
		}
	}
}
