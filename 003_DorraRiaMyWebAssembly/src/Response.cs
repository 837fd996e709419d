using System;
using System.Collections.Generic;

namespace DorraRia.MyWebAssembly
{
	/// <summary>
	/// Represents a response leading from one node to another.
	/// It contains all of the properties of a response.
	/// </summary>
	public class Response
	{
		public string FromNode = "";
		public string ToNode = "";
		public string ResponseText = "";
		public List<Event> events;
		public List<Statement> stats;
		public int priority = 1;
		public string id = "";
		public ResponseOperator rspOperator;
		//the relative number of times this response is selected
		//out of total responses (0-1).
		public double ratio;
		// One generator for all responses, so that responses made together get independent ratios.
		private static Random rand = new Random();


		public Response()
		{
			this.events = new List<Event>();
			this.stats = new List<Statement>();
		}

		/// <summary>
		/// This constructor stores the given lists by reference; the parameterless one creates
		/// empty lists.
		/// </summary>
		public Response(String FromNode,String ToNode,String ResponseText,
			ResponseOperator rspOperator, double ratio, int priority, String id, List<Event> events, List<Statement> stats)
		{
			this.FromNode = FromNode;
			this.ToNode = ToNode;
			this.rspOperator = rspOperator;
			this.events = events;
			this.stats = stats;
			this.ResponseText = ResponseText;
			this.id = id;
			this.priority = priority;
			// A ratio of -1 asks for a random one between 0.2 and 0.8, in steps of 0.1.
			if(ratio!=-1)
			{
				this.ratio = ratio;
			}
			else //automatically determine ratio
			{
				ratio = rand.NextDouble();
				//round to one digit after decimal
				int temp = (int)(ratio*10);
				ratio = temp/10.0;
				//restricting it inside 0.2->0.8
				if(ratio<0.2)
				{
					ratio=ratio+0.2;
				}
				else if(ratio>0.8)
				{
					ratio=ratio-0.2;
				}
				this.ratio = ratio;
			}
		}

	}
}
