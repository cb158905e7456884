/*
 * Unlocks every cell of the field and finishes once no cell is clicked, so the player has to clear
 * the whole board before the tutorial moves on.
 */
using System.Linq;
using GameScreen;

namespace Tutorial
{
    public class ClearAllState : TutorialState
    {
        public ClearAllState(string analyticsEventName) : base(analyticsEventName) { }
        
        public override void StartState()
        {
            FieldScript.Instance.Field.Cast<Cell>().ToList().ForEach(cell => cell.IsClickable = true);
        }

        public override bool Transition()
        {
            return FieldScript.Instance.Field.Cast<Cell>().All(cell => !cell.IsClicked);
        }
    }
}
