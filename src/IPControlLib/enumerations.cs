/*
 * Internal enums naming a direction, a selection extent and an action kind.
 */
namespace VelreNex.IPControlLib
{
	  internal enum Direction {Forward, Reverse}
	  internal enum Selection {None, All}
	  internal enum Action {None, Trim, Home, End}
}
