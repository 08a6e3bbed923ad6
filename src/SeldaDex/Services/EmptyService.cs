namespace SeldaDex.Services {
    /// <summary>
    /// Base of the game's services: ServiceProvider calls InitService once when it creates one.
    /// </summary>
    public abstract class EmptyService {
        public virtual void InitService() { }

        public virtual void KillService() { }
    }
}
