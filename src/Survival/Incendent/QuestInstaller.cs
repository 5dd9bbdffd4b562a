/*
 * Registers the five scene objects assigned in the inspector as instances in the Zenject
 * container. Components with [Inject] members, such as PanelQuest.Init, then receive these same
 * objects.
 */
using Survival.Timer;
using UnityEngine;
using Zenject;

namespace Survival.Incendent
{
    /// <summary>
    /// Binds the scene's quest objects so that the quest checker and panels can be injected.
    /// </summary>
    public class QuestInstaller : MonoInstaller<QuestInstaller>
    {
        [SerializeField]
        private IncendentChecker _incendentChecker;
        [SerializeField]
        private AtomicActionChecker _atomicActionChecker;
        [SerializeField]
        private TimerChecker _timerChecker;
        [SerializeField]
        private PanelQuest _panelQuest;
        [SerializeField]
        private QuestInfoPanel _questInfoPanel;

        public override void InstallBindings()
        {
            // Each object is bound under its own type, so an injected member must ask for that
            // exact type.
            Container.BindInstance(_incendentChecker);
            Container.BindInstance(_atomicActionChecker);
            Container.BindInstance(_timerChecker);
            Container.BindInstance(_panelQuest);
            Container.BindInstance(_questInfoPanel);
        }
    }
}
