/*
 * Pairs an action type with an arbitrary JSON payload for that action.
 */
using System;
using Newtonsoft.Json.Linq;
namespace SchoolApp.Base.Controls
{
	public class AppActionModel
	{
		public AppActionEnum Type { get; set; }
		public JToken Object { get; set; }
	}
}
