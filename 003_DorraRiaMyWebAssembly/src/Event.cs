using System;

namespace DorraRia.MyWebAssembly
{
	/// <summary>
	/// this is the event that is fired when a response is chosen
	/// from the various candidates
	/// </summary>
	public class Event
	{
		/// <summary>
		/// Parsed case-insensitively from the "type" element by BotReader.
		/// </summary>
		public MessageType MType;
		public string email;
		public string message;

		public Event()
		{
		}

		public Event(String email,String message,
			MessageType MType)
		{
			this.email = email;
			this.message = message;
			this.MType = MType;
		}
	}
}
