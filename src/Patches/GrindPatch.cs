/*
 * Replaces the game's grind-name lookup with a fixed table of display strings, one for each listed
 * GrindType. The prefix writes __result and returns false on every path, so the original
 * GetGrindName never runs. Any type missing from the table is named "ERROR".
 */
using HarmonyLib;
using SkaterXL.Core;

namespace XLMod.Patches
{
	public class GrindPatch
	{
		/// <summary>
		/// The argument-type array selects the overload that takes a single GrindType.
		/// </summary>
		[HarmonyPatch(typeof(Grind), "GetGrindName", new System.Type[] { typeof(GrindType) })]
		public static class GetGrindNamePatch
		{
			static bool Prefix(ref GrindType grindType, ref string __result)
			{
				// Each Fs/Bs pair shares a base name and differs only in its stance prefix.
				// Crooked, Feeble, Smith, Willy and Losi end with "Grind", while Crooked is shown
				// as "OverCrook" for its overcrook variants.
				switch (grindType)
				{
					case GrindType.BsFiftyFifty:	   __result = "Bs 5050"; break;
					case GrindType.FsFiftyFifty:   __result = "Fs 5050"; break;
					case GrindType.FsFiveOh:       __result = "Fs Five O"; break;
					case GrindType.BsFiveOh:        __result = "Bs Five O"; break;
					case GrindType.BsNosegrind:		__result = "Bs Nosegrind"; break;
					case GrindType.FsNosegrind:		__result = "Fs Nosegrind"; break;
					case GrindType.BsCrooked:			__result = "Bs Crooked Grind"; break;
					case GrindType.FsOvercrook:			__result = "Fs OverCrook"; break;
					case GrindType.FsCrooked:			__result = "Fs Crooked Grind"; break;
					case GrindType.BsOvercrook:			__result = "Bs OverCrook"; break;
					case GrindType.FsNoseslide:			__result = "Fs Noseslide"; break;
					case GrindType.BsNoseslide:			__result = "Bs Noseslide"; break;				
					case GrindType.FsNoseBluntSlide:	__result = "Fs Nose Bluntslide"; break;
					case GrindType.BsNoseBluntSlide:	__result = "Bs Nose Bluntslide"; break;
					case GrindType.BsBoardslide:		__result = "Bs Boardslide"; break;
					case GrindType.FsBoardslide:		__result = "Fs Boardslide"; break;
					case GrindType.FsLipslide:			__result = "Fs Lipslide"; break;
					case GrindType.BsLipslide:			__result = "Bs Lipslide"; break;
					case GrindType.FsTailslide:			__result = "Fs Tailslide"; break;				
					case GrindType.BsBluntslide:		__result = "Bs Bluntslide"; break;
					case GrindType.BsTailslide:			__result = "Bs Tailslide"; break;
					case GrindType.FsBluntslide:		__result = "Fs Bluntslide"; break;
					case GrindType.BsFeeble:			__result = "Bs Feeble Grind"; break;
					case GrindType.FsSmith:				__result = "Fs Smith Grind"; break;
					case GrindType.FsFeeble:			__result = "Fs Feeble Grind"; break;
					case GrindType.BsSmith:				__result = "Bs Smith Grind"; break;
					case GrindType.BsSuski:				__result = "Bs Suski"; break;
					case GrindType.FsSuski:				__result = "Fs Suski"; break;
					case GrindType.BsSalad:				__result = "Bs Salad"; break;
					case GrindType.FsSalad:				__result = "Fs Salad"; break;
					case GrindType.BsWilly:				__result = "Bs Willy Grind"; break;
					case GrindType.FsWilly:				__result = "Fs Willy Grind"; break;
					case GrindType.FsLosi:				__result = "Fs Losi Grind"; break;
					case GrindType.BsLosi:				__result = "Bs Losi Grind"; break;
					case GrindType.FsDarkslide:			__result = "Fs Darkslide"; break;
					case GrindType.BsDarkslide:			__result = "Bs Darkslide"; break;
					// Any value without a case, including numbers outside the named members, gets
					// the "ERROR" label.
					default:
						__result = "ERROR";
						return false;
				}
				return false;
			}
		}
	}
}
