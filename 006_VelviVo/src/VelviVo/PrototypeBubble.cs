/*
 * A bubble that, when brought in, shows a title and a message read from its parameters, each
 * defaulting to an empty string.
 */
using UIBinding;

namespace VelviVo
{
	public class PrototypeBubble : AbstractBubble
	{
		private readonly UIBinding.Property<string> _privateMsgProperty = new UIBinding.Property<string>();
		public string Msg
		{
			get { return _privateMsgProperty.GetValue(); }
			set { _privateMsgProperty.SetValue(value, false); }
		}

		private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
		public string Title
		{
			get { return _privateTitleProperty.GetValue(); }
			set { _privateTitleProperty.SetValue(value, false); }
		}

		public override void OnBringIn()
		{
			// The base bring-in runs before the parameters are read.
			base.OnBringIn();

			Title = Param.TryPopGet("title", string.Empty);
			Msg = Param.TryPopGet("msg", string.Empty);
		}
	}
}
