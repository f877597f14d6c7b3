/*
 * Declares a callback type that receives one text message.
 */
namespace MediaPortal.Plugins
{
	public delegate void textmessage (string text);
}
