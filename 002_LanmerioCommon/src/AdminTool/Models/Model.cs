/*
 * Close-button corners and placements for game animations, each wire name attached by EnumMember.
 */
using System.Runtime.Serialization;
using System.Web;

namespace Lanmerio.Common.AdminTool.Models
{
	public enum GameAnimationClosePosition
	{
		[EnumMember(Value = "top_left")]
		TopLeft,
		[EnumMember(Value = "top_right")]
		TopRight,
		[EnumMember(Value = "bottom_left")]
		BottomLeft,
		[EnumMember(Value = "bottom_right")]
		BottomRight,
		/// <summary>
		/// Up_Left, Up_Right, Down_Left and Down_Right are aliases with the same values as TopLeft
		/// through BottomRight.
		/// </summary>
		Up_Left = TopLeft,
		Up_Right = TopRight,
		Down_Left = BottomLeft,
		Down_Right = BottomRight
	}

    public enum GameAnimationPosition
    {
        [EnumMember(Value = "bottom")]
        Bottom,
        [EnumMember(Value = "left_center")]
        LeftCenter,
        [EnumMember(Value = "right_center")]
        RightCenter,
        /// <summary>
        /// Top equals LeftCenter and Center equals RightCenter, so either name behaves exactly as
        /// that side placement.
        /// </summary>
        Top = LeftCenter,
        Center = RightCenter
    }
}
