using UnityEngine;

namespace Level1
{
    /// <summary>
    /// Level-one game view. It opens one popup per tool and marks a tool done when its popup
    /// reports success. The level ends when all three tools are done.
    /// </summary>
    public class GameViewController : BaseGameViewController
    {
        public void OnTool1ArmClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.ShowSecondPopup<ArmController>("ArmPopup", tool.transform);
        }

        public void ArmFinish(bool isFinish)
        {
            if (isFinish)
            {
                SetToolDone("ArmTool", true, true);
            }
        }

        public void OnTool2NeedleClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.ShowSecondPopup<NeedleController>("NeedlePopup", tool.transform);
        }

        public void NeedleFinish(bool isFinish)
        {
            if (isFinish)
            {
                SetToolDone("NeedleTool", true, true);
            }
        }

        public void OnTool3TowelClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.ShowSecondPopup<TowelController>("TowelPopup", tool.transform);
        }

        public void TowelFinish(bool isFinish)
        {
            if (isFinish)
            {
                SetToolDone("TowelTool", true, true);
            }
        }

        protected override void OnAllToolsDone()
        {
            OnGameDone();
        }
    }
}
