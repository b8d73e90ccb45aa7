/*
 * Producer modes: continuous production, with or without waiting for gathering, or a single
 * production.
 */
namespace Belmera.Game.LevelObject.Components.Producer
{
    public enum BaseProducerComponentStateType
    {
        ContinuousProducingWithWaitGathering,
        ContinuousProducingWithoutWaitGathering,
        OneTimeProducing
    }
}
