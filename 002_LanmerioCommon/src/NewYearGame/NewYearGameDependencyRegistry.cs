using DryIoc;

namespace Lanmerio.Common.NewYearGame;

public static class NewYearGameDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        // One NewYearGameService instance serves every resolve of INewYearGameService.
        registrator.Register<INewYearGameService, NewYearGameService>(Reuse.Singleton);
    }
}
