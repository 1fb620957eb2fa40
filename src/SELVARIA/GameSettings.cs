/*
 * Holds global tuning values as process-wide state. A single DifficultyModifiers instance keeps
 * four multipliers that start at 1 and change only through their Modify methods. MathFap holds a
 * climb speed multiplier, and GameStandard holds two flags for the death rules. Nothing here
 * checks ranges, so any float, including zero or a negative value, is stored as given.
 */
namespace SELVARIA
{
    /// <summary>
    /// The difficulty modifiers the developer options set; each starts at defaultModifier.
    /// </summary>
    public class DifficultyModifiers
    {
        public const float defaultModifier = 1f;

        public static readonly DifficultyModifiers instance = new DifficultyModifiers();

        public float staminaCost { get; private set; } = defaultModifier;
        public float staminaRegen { get; private set; } = defaultModifier;
        public float coinPerSecond { get; private set; } = defaultModifier;
        public float scorePerSecond { get; private set; } = defaultModifier;

        public void ModifyStaminaCost(float modifier)
        {
            staminaCost = modifier;
        }

        public void ModifyStaminaRegen(float modifier)
        {
            staminaRegen = modifier;
        }

        public void ModifyCoinPerSecond(float modifier)
        {
            coinPerSecond = modifier;
        }

        public void ModifyScorePerSecond(float modifier)
        {
            scorePerSecond = modifier;
        }
    }

    public static class MathFap
    {
        public static float climbSpeedModifier = 1f;
    }

    /// <summary>
    /// The death rules of a run.
    /// </summary>
    public static class GameStandard
    {
        /// <summary>
        /// Both flags start false, since they are static bools with no initialiser.
        /// </summary>
        public static bool deathOnClimax;
        public static bool deathOnTurnOff;
    }
}
