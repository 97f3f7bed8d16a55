/*
 * Bindable row data for one last-season leaderboard entry. Each public property reads and writes
 * its own private observable property, so every assignment goes through SetValue, where the
 * binding layer can pick it up.
 */
using UIBinding;

namespace VelviVo
{
    public class LastSeasonItemContext : ItemContext {

		/// <summary>
		/// The top-players page sets this false to hide a slot whenever fewer than three
		/// last-season entries arrive.
		/// </summary>
		BoolProperty _privateActiveProperty = new BoolProperty();

		Property<string> _privateUserAliasProperty = new Property<string>();

		IntProperty _privateVSPointProperty = new IntProperty();

		Property<string> _privateMedalIconProperty = new Property<string>();

		public bool Active
		{
			get
			{
				return _privateActiveProperty.GetValue();
			}
			set
			{
				this._privateActiveProperty.SetValue(value);
			}
		}
		public string UserAlias
		{
			get
			{
				return _privateUserAliasProperty.GetValue();
			}
			set
			{
				this._privateUserAliasProperty.SetValue(value);
			}
		}
		public int VSPoint
		{
			get
			{
				return _privateVSPointProperty.GetValue();
			}
			set
			{
				this._privateVSPointProperty.SetValue(value);
			}
		}
		public string MedalIcon
		{
			get
			{
				return _privateMedalIconProperty.GetValue();
			}
			set
			{
				this._privateMedalIconProperty.SetValue(value);
			}
		}
	}
}
