/*
 * Passes each key-down message from the application's message loop to the owning BlueBird before
 * it reaches any window; HandleKeys decides whether the message is consumed.
 */
using System.Windows.Forms;
namespace Bluebird
{
  public class TestMessageFilter: IMessageFilter
  {
    private const int WM_KEYDOWN = 0x100;
    private const int WM_KEYUP = 0x101;
    private const int WM_LEFTMOUSEDOWN = 0x0201;
    private const int WM_LEFTMOUSEUP = 0x0202;
    private const int WM_LEFTMOUSEDBL = 0x0203;

    private BlueBird FOwner; 

    public TestMessageFilter(BlueBird aOwner)
    {
        FOwner = aOwner;
    }

    public bool PreFilterMessage(ref Message m)
    {
       // Check for the messages we want to filter.
       if (m.Msg == WM_KEYDOWN)
       {
         // The low 16 bits of WParam hold the key code. Returning true, as HandleKeys decides,
         // stops the message from being dispatched further.
         return FOwner.HandleKeys((Keys)((int)m.WParam & 0xffff));
       }
       return false;
    }
 } // class TestMessageFilter
}	//namespace Bluebird
