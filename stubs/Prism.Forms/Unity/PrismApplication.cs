// Stand-in for Prism.Unity's PrismApplication: a PrismApplicationBase whose container is Unity.
using Unity;

namespace Prism.Unity
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication()
            : base(new UnityContainerRegistry(new UnityContainer()))
        {
        }
    }
}
