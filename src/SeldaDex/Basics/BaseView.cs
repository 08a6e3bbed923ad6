using SeldaDex.Services;
using SeldaDex.Services.Events;

namespace SeldaDex.Basics {
    /// <summary>
    /// A BaseObject with a view: on awaking it runs PreLoad, LoadMembers, LoadViews and PostLoad in that
    /// order, then receives the events addressed to its identifier.TagName in HandleEvent.
    /// </summary>
    public abstract class BaseView : BaseObject {
        protected EventService eventService {
            get { return ServiceProvider.Instance.ProvideService<EventService>("EventService"); }
        }

        internal override void OnFrameworkAwake() {
            PreLoad();
            LoadMembers();
            LoadViews();
            PostLoad();
            eventService.RegisterReceiver(identifier.TagName, HandleEvent);
        }

        protected virtual void PreLoad() { }

        protected virtual void LoadMembers() { }

        protected virtual void LoadViews() { }

        protected virtual void PostLoad() { }

        protected virtual void HandleEvent(EventMessage e) { }

        protected override void Release() {
            eventService.UnregisterReceiver(identifier.TagName, HandleEvent);
            base.Release();
        }
    }
}
