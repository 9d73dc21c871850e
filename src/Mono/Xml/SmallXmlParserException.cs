/*
 * Parser exception that formats its message as "msg. At (line,column)" and keeps the line and
 * column for the Line and Column getters.
 */
using System;

namespace Mono.Xml
{
	internal class SmallXmlParserException : SystemException
	{
		int line;
		int column;

		public SmallXmlParserException (string msg, int line, int column)
			: base (String.Format ("{0}. At ({1},{2})", msg, line, column))
		{
			this.line = line;
			this.column = column;
		}

		public int Line {
			get { return line; }
		}

		public int Column {
			get { return column; }
		}
	}
}
