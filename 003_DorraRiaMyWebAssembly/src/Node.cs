/*
 * Models one bot node: an id, a designer location, two flags, lists of outgoing and incoming
 * response ids, and a list of alternative question texts. txtQ reads and writes the first
 * alternative, while GetRandomQ picks any one of them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DorraRia.MyWebAssembly
{
	public class Node
	{
		private string _id="";
		private Point _location;
		private Boolean moveToBase;
		private Boolean moveToRoot;
		private bool isMinimized;
		private List<string> _outLines = new List<string>();
		private List<string> _inLines = new List<string>();
		/// <summary>
		/// Alternative question texts; index 0 doubles as txtQ.
		/// </summary>
		private List<string> lstQ;

		public Boolean IsMinimized
		{
			get{return isMinimized;}
			set{isMinimized = value;}
		}

		public Node()
		{
			isMinimized = false;
			lstQ = new List<string>();
		}

		public Node(string ID,string txtQ, Point location):this()
		{
			_id=ID;
			_location=location;
			this.txtQ = txtQ;
		}

		public string ID
		{
			set{this._id=value;}
			get{return _id;}
		}

		public List<string> RandomQ
		{
			// Replacing the list with an empty one makes GetRandomQ throw.
			set{this.lstQ=value;}
			get{return lstQ;}
		}
		
		/// <summary>
		/// rand.Next(0, Count) excludes the upper bound, so with three alternatives the index is 0,
		/// 1 or 2.
		/// </summary>
		public string GetRandomQ()
		{
			Random rand = new Random();
			int index = rand.Next(0,lstQ.Count);
			return lstQ[index];
		}

		public string txtQ
		{
			// Setting txtQ overwrites only the first alternative, or adds it to an empty list.
			set {if (lstQ.Count == 0) lstQ.Add(value); else this.lstQ[0] = value;}
			// An empty list reads as string.Empty instead of throwing.
			get {return lstQ.Count == 0 ? string.Empty : lstQ[0];}
		}
	
		public Point Location
		{
			set {this._location = value;}
			get {return _location;}
		}
		public List<string> OutLines
		{
			get {return _outLines;}
		}

		public List<string> InLines
		{
			get {return _inLines;}
		}

		public Boolean MoveToBase
		{
			set {this.moveToBase = value;}
			get {return moveToBase;}
		}

		public Boolean MoveToRoot
		{
			set {this.moveToRoot = value;}
			get {return moveToRoot;}
		}

	}
}
