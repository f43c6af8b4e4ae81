/*
 * View stack named "Dictaphone" that loads one dictaphone view model built by an injected builder.
 */
using Connect.GUISupport;
using Connect.Objects.Dictaphone.ViewModels;
using Zenject;

namespace Connect.Objects.Dictaphone
{
    public class DictaphoneViewStack : ViewStack
    {
        [Inject] ViewModels.Dictaphone.Builder DictaphoneBuilder;

        public DictaphoneViewStack() : base("Dictaphone")
        {
        }

        /// <summary>
        /// Zenject calls this after field injection, so the builder is set.
        /// </summary>
        [Inject]
        void Init()
        {
            Load(DictaphoneBuilder.Build());
        }
    }
}
