/*
 * Bindable data for one medal ladder mark: an anchor position, a medal value and a line flag. Each
 * public property wraps a private observable property.
 */
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    public class LeagueMedalLadderContext : ItemContext {

		Vector2Property _privateAnchorPosProperty = new Vector2Property();

		IntProperty _privateMedalProperty = new IntProperty();

		BoolProperty _privateShowLineProperty = new BoolProperty();

		public Vector2 AnchorPos
		{
			get
			{
				return _privateAnchorPosProperty.GetValue();
			}
			set
			{
				this._privateAnchorPosProperty.SetValue(value);
			}
		}
		public int Medal
		{
			get
			{
				return _privateMedalProperty.GetValue();
			}
			set
			{
				this._privateMedalProperty.SetValue(value);
			}
		}
		public bool ShowLine
		{
			get
			{
				return _privateShowLineProperty.GetValue();
			}
			set
			{
				this._privateShowLineProperty.SetValue(value);
			}
		}

	}
}
