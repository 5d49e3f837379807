/*
 * Produces anchor ids as name plus counter. `GetNextAnchor` returns the current id and then
 * increments it, so start 0 gives name0, then name1; `CurrentAnchor` shows the id the next call
 * will return.
 */
using System;
namespace Dorroro.Gui.Common.HelpSearch
{
	public class AnchorFactory
	{
		private readonly string name;

		private uint id;

		public string CurrentAnchor => $"{name}{id}";

		public AnchorFactory(string name, uint startId)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			this.name = name;
			id = startId;
		}

		public string GetNextAnchor()
		{
			return $"{name}{id++}";
		}
	}
}
