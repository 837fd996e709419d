/*
 * Stores the bot's settings: fallback error text, the start and base node ids, and the bot type,
 * which is QABot when not given.
 */
namespace DorraRia.MyWebAssembly
{
	public class BotOptions
	{
		public string error = "Your answer is not understandable by me.";
		public string botStartNode = "Node_1";
		public string botBaseNode = "Node_1";
		public BotType botType;
		public BotOptions()
		{
			botType = BotType.QABot;
		}
		
		public BotOptions(string error, string botStartNode, string botBaseNode,BotType botType)
		{
			this.error = error;
			this.botStartNode = botStartNode;
			this.botBaseNode = botBaseNode;
			this.botType = botType;
		}
		public enum BotType
		{
			QABot,
			HelperBot
		}

	}
}
