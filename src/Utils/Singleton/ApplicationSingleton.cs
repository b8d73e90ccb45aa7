namespace Belmera.Utils.Singleton
{
    public abstract class ApplicationSingleton<T> : SceneSingleton<T>
        where T : SceneSingleton<T>
    {
        protected override void Awake()
        {
            DontDestroyOnLoad(gameObject);
            base.Awake();
        }
    }
}
