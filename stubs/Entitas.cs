// Stand-in for Entitas, the entity-component-system framework: the system interfaces that the game's
// controllers implement, an Entity, and a Systems list that calls its systems in the order added.
using System.Collections.Generic;
using System.Linq;

namespace Entitas
{
    public interface ISystem
    {
    }

    public interface IInitializeSystem : ISystem
    {
        void Initialize();
    }

    public interface IExecuteSystem : ISystem
    {
        void Execute();
    }

    /// <summary>
    /// Cleanup runs after every frame's Execute.
    /// </summary>
    public interface ICleanupSystem : ISystem
    {
        void Cleanup();
    }

    /// <summary>
    /// TearDown runs once, when the systems are done.
    /// </summary>
    public interface ITearDownSystem : ISystem
    {
        void TearDown();
    }

    public class Entity
    {
    }

    public class Systems
    {
        private readonly List<ISystem> systems = new List<ISystem>();

        public Systems Add(ISystem system)
        {
            systems.Add(system);
            return this;
        }

        public void Initialize()
        {
            foreach (IInitializeSystem system in systems.OfType<IInitializeSystem>())
            {
                system.Initialize();
            }
        }

        public void Execute()
        {
            foreach (IExecuteSystem system in systems.OfType<IExecuteSystem>())
            {
                system.Execute();
            }
        }

        public void Cleanup()
        {
            foreach (ICleanupSystem system in systems.OfType<ICleanupSystem>())
            {
                system.Cleanup();
            }
        }

        public void TearDown()
        {
            foreach (ITearDownSystem system in systems.OfType<ITearDownSystem>())
            {
                system.TearDown();
            }
        }
    }
}
