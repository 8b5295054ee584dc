/*
 * Holds the player-facing tutorial text as public static strings, grouped by lesson: an
 * introduction, seven numbered lessons and a graduation message. Each lesson has a TITLE, one or
 * more numbered body paragraphs, a CHALLENGE line stating the goal, and a TIP line. The
 * introduction has only a title and two paragraphs, and graduation has a title and one message.
 * The class has no methods and no other state, so whatever reads these fields decides their order
 * and how they are shown.
 */
using UnityEngine;

/// <summary>
/// The fields are static but neither const nor readonly, so any code can overwrite them at run
/// time, for example to swap in translated text, and every later reader then sees the new value.
/// </summary>
public class PF_Language
{
    /// <summary>
    /// The introduction has no CHALLENGE or TIP field, so code that walks lessons by the TITLE,
    /// numbered paragraphs, CHALLENGE, TIP pattern must treat it as a special case.
    /// </summary>
    public static string TUTORIAL_INTRO_TITLE = "Introduction";
    public static string TUTORIAL_INTRO_01 = "Welcome to the WaveCrash!! Tutorial! This is a series of challenges to introduce you to the mechanics of WaveCrash!!.";
    public static string TUTORIAL_INTRO_02 = "The objective of WaveCrash!! Is to move blocks into groups of the same color and attack your opponent with waves while avoiding being hit by waves yourself.";

    /// <summary>
    /// Lesson 1 has a single body paragraph, lessons 2, 3, 4 and 6 have two, and lessons 5 and 7
    /// have three. The title strings carry their own lesson numbers, so reordering lessons means
    /// editing these texts as well.
    /// </summary>
    public static string TUTORIAL_MOVEMENT_TITLE = "Lesson 1: Movement";
    public static string TUTORIAL_MOVEMENT_01 = "Moving your character is necessary for victory! Use the joystick or movement buttons to move your character. You can move up, down, left and right on the board.";
    public static string TUTORIAL_MOVEMENT_CHALLENGE = "Move into the highlighted squares.";
    public static string TUTORIAL_MOVEMENT_TIP = "You can press several directions in quick succession to queue up multiple moves without stopping.";

    public static string TUTORIAL_ATTACKING_TITLE = "Lesson 2: Attacking";
    public static string TUTORIAL_ATTACKING_01 = "Attacking, like moving, also greatly increases your chances of victory! Press the attack button to attack when standing on a group of 3 or more blocks of the same color.";
    public static string TUTORIAL_ATTACKING_02 = "Attacking creates a wave that travels towards the other side of the board. Hitting your opponent with an attack pushes the dividing line forward. If that lines hits your goal marker, you win!";
    public static string TUTORIAL_ATTACKING_CHALLENGE = "Attack with the highlighted groups of blocks.";
    public static string TUTORIAL_ATTACKING_TIP = "The taller the group of blocks used in an attack, the slower the wave will move.";

    public static string TUTORIAL_SWAPPING_TITLE = "Lesson 3: Swapping";
    public static string TUTORIAL_SWAPPING_01 = "While not necessary for victory, swapping blocks is a very helpful technique for creating groups of blocks to attack with.";
    public static string TUTORIAL_SWAPPING_02 = "To swap blocks, press the swap button on a square to select it. Then, move your character somewhere else on the board and press swap again to swap the selected block with the block your character is standing on.";
    public static string TUTORIAL_SWAPPING_CHALLENGE = "Swap the highlighted pairs of blocks.";
    public static string TUTORIAL_SWAPPING_TIP = "You can swap blocks anywhere on your side of the field, they don't have to be next to each other.";

    public static string TUTORIAL_WAVECRASHING_TITLE = "Lesson 4: Wave Crashing!";
    public static string TUTORIAL_WAVECRASHING_01 = "It's in the name of the game! And an important mechanic. When two opposing waves connect, they will crash and cancel eachother out.";
    public static string TUTORIAL_WAVECRASHING_02 = "Sometimes it's better to stand your ground and crash waves than dodge.";
    public static string TUTORIAL_WAVECRASHING_CHALLENGE = "Attack to crash the waves coming your way and survive!";
    /// <summary>
    /// The backslash-escaped quotes put literal double quotes around the word parry in the
    /// displayed text.
    /// </summary>
    public static string TUTORIAL_WAVECRASHING_TIP = "If you create a wave that overlaps an enemy's wave you will \"parry\" it, destroying the enemy wave completely while keeping yours intact.";

    public static string TUTORIAL_SPECIALATTACK_TITLE = "Lesson 5: Special Attacks";
    public static string TUTORIAL_SPECIALATTACK_01 = "What's better than a regular attack? A special attack! Every character has access to a special attack when they attack using a large enough group of blocks in a specific color.";
    public static string TUTORIAL_SPECIALATTACK_02 = "When a group of blocks can be used for a special attack, it will be outlined.";
    public static string TUTORIAL_SPECIALATTACK_03 = "Many special attacks create blue super waves. A super wave is harder to defend against than a regular wave since each block of the super wave can crash two regular waves.";
    /// <summary>
    /// The figure 6 and the colour red are plain text here, and nothing in this class ties them to
    /// the rule the game checks, so changing that rule needs a matching edit to this string.
    /// </summary>
    public static string TUTORIAL_SPECIALATTACK_CHALLENGE = "Attack with a group of 6 or more red blocks to use Yo's Chi Blast.";
    public static string TUTORIAL_SPECIALATTACK_TIP = "If you use more blocks than you need for a special attack, the extra blocks increase your hype meter.";

    public static string TUTORIAL_BARRIERS_TITLE = "Lesson 6: Barriers";
    public static string TUTORIAL_BARRIERS_01 = "If your attack misses, don't despair! You will get some sturdy grey barriers as a consolation prize.";
    public static string TUTORIAL_BARRIERS_02 = "Barriers will prevent your opponent from entering the square or using the block that it is covering until it ticks down. The taller the barrier, the longer it lasts.";
    /// <summary>
    /// The stated maximum of 3 layers is also only text and has to be kept in step with the barrier
    /// logic by hand.
    /// </summary>
    public static string TUTORIAL_BARRIERS_CHALLENGE = "Make a barrier that is 3 layers tall, the maximum possible height.";
    public static string TUTORIAL_BARRIERS_TIP = "Barriers always build up from the edge of the board to the center. As they count down and disappear, they will shift toward the board edge.";

    public static string TUTORIAL_HYPEMETER_TITLE = "Lesson 7: Hype Meter";
    public static string TUTORIAL_HYPEMETER_01 = "Get Hype! And then spend it! Characters can earn hype by attacking.";
    public static string TUTORIAL_HYPEMETER_02 = "Attacking with larger groups of blocks earns more hype. When your Hype Meter is full, you can press the hype button to enter Hype Mode.";
    public static string TUTORIAL_HYPEMETER_03 = "In Hype Mode, your character and your waves are much faster. Activating Hype Mode will also clear all barriers on your side of the field.";
    public static string TUTORIAL_HYPEMETER_CHALLENGE = "Attack to fill the rest of your Hype Meter and then activate Hype Mode.";
    public static string TUTORIAL_HYPEMETER_TIP = "If you are losing, you gain more hype meter from attacking.";

    /// <summary>
    /// Graduation breaks the numbered pattern: its message field has no _01 suffix.
    /// </summary>
    public static string TUTORIAL_GRADUATION_TITLE = "Graduation!";
    public static string TUTORIAL_GRADUATION = "Congratulations! You now know all of the basics of WaveCrash!!! Now go find an opponent and get to crashing!";
}
