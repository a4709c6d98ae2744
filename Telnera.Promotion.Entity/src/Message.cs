/*
 * Defines a From/To direction enum and a plain message record of sender, recipient, title and
 * content.
 */
namespace Telnera.Promotion.Entity
{
	public enum MessageDirection
	{
		From = 0 ,
		To   = 1
	}	
	/// <summary>
	/// Message 的摘要说明。
	/// </summary>
	public class Message
	{
		public User ToUser;
		public User FromUser;
		public string Title;
		public string Content;


		
	}
}
