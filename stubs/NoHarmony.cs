// A small working replacement for the NoHarmony helper, which no registry serves.
using System;
using System.Collections.Generic;
using System.IO;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace NoHarmony
{
    public abstract class NoHarmonyLoader : MBSubModuleBase
    {
        public string LogFile, LogDateFormat;
        private readonly List<Type> _behaviors = new List<Type>();

        public abstract void NoHarmonyInit();

        public abstract void NoHarmonyLoad();

        public void AddBehavior<T>() where T : CampaignBehaviorBase => _behaviors.Add(typeof(T));

        public override void OnSubModuleLoad()
        {
            NoHarmonyInit();
            NoHarmonyLoad();
        }

        public override void OnGameStart(Game game, CampaignGameStarter gameStarter)
        {
            foreach (Type behavior in _behaviors)
            {
                gameStarter.AddBehavior((CampaignBehaviorBase)Activator.CreateInstance(behavior));
                Log("Added " + behavior.Name);
            }
        }

        private void Log(string message) => File.AppendAllText(LogFile, DateTime.Now.ToString(LogDateFormat) + " " + message + Environment.NewLine);
    }
}
