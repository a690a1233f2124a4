/*
 * Two commands with fixed numeric values: Remove is zero, Add is one.
 */
using System.Xml.Serialization;

namespace PageBoxGrid
{
	public enum Command
	{
		Remove = 0,
		Add = 1
	}
}
