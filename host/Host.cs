/*
 * Drives the game from a text console and answers each command with a text picture of the scene.
 * Start registers the scenes, loads the main menu and lets it settle. Main then reads lines until
 * end of input, "quit", or the engine's quit flag. Execute turns a command into simulated mouse,
 * key, slider or wait input and advances the engine in fixed 0.05-second frames. It then settles
 * and returns Render's output: the 8x8 board if the scene has one, then visible buttons, sliders
 * and texts outside the open popup, then the popup itself. A right-button hold stays pressed in
 * Input's state until the start of the next Execute.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using DG.Tweening;
using Gamelogic.Grids;
using UnityEngine;

/// <summary>
/// Runs the game from typed commands and prints the screen after each.
/// </summary>
public static class Host
{
    /// <summary>
    /// The fixed time step of every simulated frame; Run and Settle both count time in it.
    /// </summary>
    public const float FrameSeconds = 0.05f;
    /// <summary>
    /// Indexed by an ActorType's numeric value in CellText, so its order must follow the enum's
    /// order.
    /// </summary>
    private const string Letters = "wcmzpbenfroiagdshluv10";

    public static void Start()
    {
        Scenes.Register();
        Application.LoadLevel("mainmenu");
        // Settling here means the first printed screen shows the menu after its opening tweens,
        // not part way through them.
        Settle();
    }

    public static void Main()
    {
        Start();
        Console.WriteLine(Render());
        string line;
        // Stops on end of input, where ReadLine returns null, on "quit", or once
        // Engine.quitRequested is set.
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length > 0)
            {
                // Echoing the trimmed command pairs each screen in the transcript with the command
                // that produced it.
                Console.WriteLine("> " + line.Trim());
                Console.WriteLine(Execute(line));
            }
        }
    }

    /// <summary>
    /// Runs one command, then frames until no tween plays (at least half a second), and returns
    /// the screen, or a one-line error.
    /// </summary>
    public static string Execute(string line)
    {
        // Splitting into at most two parts keeps everything after the first space as one argument,
        // so "slide SoundVolume 0.5" gives command "slide" and rest "SoundVolume 0.5".
        var words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        string badArguments = "error: bad arguments: " + line.Trim();
        if (Input.GetMouseButton(1))
        {
            // A hold ends with the next command: the right button comes up where it was held.
            Input.SetMouse(1, false, true);
            // One frame lets the game see the button come up before this command's own input is
            // applied.
            Engine.Frame(FrameSeconds);
        }
        switch (words[0])
        {
            case "click":
            case "right":
            case "hold":
                var point = rest.Split(' ');
                // Needs two integer coordinates; any further words are ignored.
                if (point.Length < 2 || !int.TryParse(point[0], out int x) || !int.TryParse(point[1], out int y))
                {
                    return badArguments;
                }
                if (Board.Instance == null)
                {
                    return "error: there is no board in this scene";
                }
                // "click" uses the left button, while "right" and "hold" use the right one; only
                // "hold" leaves it down for the next Execute to release.
                Click(words[0] == "click" ? 0 : 1, x, y, words[0] != "hold");
                break;
            case "press":
                var button = FindButton(rest);
                if (button == null)
                {
                    return "error: no visible button " + rest;
                }
                button.SimulateClick();
                Engine.Frame(FrameSeconds);
                break;
            case "slide":
                int space = rest.LastIndexOf(' ');
                // The slider's name is everything before the last space; with no space, space is
                // -1, so the name becomes "" and the whole rest is parsed as the value.
                var slider = Visible().Select(g => g.GetComponent<tk2dUIScrollbar>()).FirstOrDefault(s => s != null && s.name == rest.Substring(0, Math.Max(0, space)));
                if (slider == null)
                {
                    return "error: no visible slider " + rest;
                }
                // Invariant culture makes "0.25" parse the same way whatever the machine's locale.
                if (!float.TryParse(rest.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                {
                    return badArguments;
                }
                slider.Value = value;
                break;
            case "key":
                // Key runs its own frames, so nothing more is needed here before settling.
                if (!Key(rest))
                {
                    return "error: unknown key " + rest;
                }
                break;
            case "wait":
                if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                {
                    return badArguments;
                }
                Run(seconds);
                break;
            default:
                return "error: unknown command " + words[0];
        }
        // Every successful command ends here; error returns skip settling and rendering.
        Settle();
        return Render();
    }

    public static void Click(int button, int x, int y, bool release = true)
    {
        // The board's map turns the cell coordinate into an offset, and adding the board's
        // position gives the world point the game reads as the mouse position.
        Input.mousePosition = Board.Instance.transform.position + Board.Instance.map[new RectPoint(x, y)];
        // Press and release go in separate frames so the game sees a down frame and then an up
        // frame.
        Input.SetMouse(button, true, false);
        Engine.Frame(FrameSeconds);
        if (release)
        {
            Input.SetMouse(button, false, true);
            Engine.Frame(FrameSeconds);
        }
    }

    private static bool Key(string name)
    {
        // Left and Right map to the Horizontal axis, Up and Down to Vertical; any other name gives
        // null.
        string axis = name == "Left" || name == "Right" ? "Horizontal" : name == "Up" || name == "Down" ? "Vertical" : null;
        if (name == "R")
        {
            Input.SetKeyDown(KeyCode.R);
        }
        else if (axis != null)
        {
            // Left and Down push the axis to -1, Right and Up to +1, for exactly one frame before
            // it is centred again.
            Input.SetAxis(axis, name == "Left" || name == "Down" ? -1f : 1f);
            Engine.Frame(FrameSeconds);
            Input.SetAxis(axis, 0f);
        }
        else if (name == "Submit" || name == "Cancel" || name == "Menu")
        {
            // The button is down for one frame and released, like a single tap.
            Input.SetButton(name, true, false);
            Engine.Frame(FrameSeconds);
            Input.SetButton(name, false, true);
        }
        else
        {
            return false;
        }
        // The extra frame lets the game handle the key release, or the R key set above.
        Engine.Frame(FrameSeconds);
        return true;
    }

    public static void Run(float seconds)
    {
        // Runs about seconds / 0.05 frames, e.g. about ten for 0.5, give or take one from float
        // rounding; zero or negative runs none.
        for (float t = 0f; t < seconds; t += FrameSeconds)
        {
            Engine.Frame(FrameSeconds);
        }
    }

    public static void Settle()
    {
        Run(0.5f);
        // At most 600 frames, 30 seconds of game time, so a tween that never finishes cannot stall
        // the host.
        for (int i = 0; i < 600 && DOTween.TotalPlayingTweens() > 0; i++)
        {
            Engine.Frame(FrameSeconds);
        }
    }

    private static GameObject[] Visible()
    {
        // activeInHierarchy also drops children of inactive parents, so the contents of hidden
        // screens never match or print.
        return Engine.SceneObjects.Where(g => g.activeInHierarchy).ToArray();
    }

    /// <summary>
    /// Null when the scene has no PopupManager or no popup is open.
    /// </summary>
    private static Popup CurrentPopup => PopupManager.Instance != null ? PopupManager.Instance.mCurrentPopup : null;

    private static bool InPopup(GameObject go)
    {
        var popup = CurrentPopup;
        // Walks up the parent chain; true for the popup itself or any descendant.
        for (var t = go.transform; popup != null && t != null; t = t.parent)
        {
            if (t == popup.transform)
            {
                return true;
            }
        }
        return false;
    }

    // The text a button shows as its label (see Label), printed with the button rather than alone.
    private static bool IsLabel(tk2dTextMesh text)
    {
        var parent = text.transform.parent;
        return parent != null && parent.GetComponent<tk2dUIItem>() != null && parent.GetComponentInChildren<tk2dTextMesh>() == text;
    }

    // A button's label is its first text, or else its name.
    private static string Label(tk2dUIItem button)
    {
        var text = button.GetComponentInChildren<tk2dTextMesh>();
        return text != null && !string.IsNullOrEmpty(text.text) ? text.text : button.name;
    }

    /// <summary>
    /// The open popup's button of that label, or else the last visible button of that name or
    /// label.
    /// </summary>
    public static tk2dUIItem FindButton(string name)
    {
        // Matching on the shown label as well as the name lets popup buttons, named Button1 and
        // Button2, be pressed by their text.
        var buttons = Visible().Select(g => g.GetComponent<tk2dUIItem>()).Where(b => b != null && (b.name == name || Label(b) == name)).ToList();
        // A popup button wins and is taken first; otherwise the last match in scene order outside
        // the popup.
        return buttons.FirstOrDefault(b => InPopup(b.gameObject)) ?? buttons.LastOrDefault(b => !InPopup(b.gameObject));
    }

    public static string Render()
    {
        var screen = new StringBuilder("== " + Engine.loadedScene + " ==\n");
        var board = Board.Instance;
        if (board != null)
        {
            // Rows are printed from y = 7 down, so row 0 is at the bottom, each prefixed with its
            // y and with the column digits underneath.
            for (int y = 7; y >= 0; y--)
            {
                screen.Append(y).Append(' ');
                for (int x = 0; x < 8; x++)
                {
                    screen.Append(CellText(board, board.grid[new RectPoint(x, y)]));
                }
                screen.Append('\n');
            }
            screen.Append("  0 1 2 3 4 5 6 7\n");
            // The cursor is parked at Constants.FAR_POS while hidden, so any other x means it is
            // shown, and its offset from the board maps back to its cell.
            if (board.cursor.transform.position.x != Constants.FAR_POS.x)
            {
                screen.Append("cursor ").Append(board.map[board.cursor.transform.position - board.transform.position]).Append('\n');
            }
        }
        // Popup contents are left out here and printed last under their own header.
        foreach (var go in Visible().Where(g => !InPopup(g)))
        {
            var button = go.GetComponent<tk2dUIItem>();
            var text = go.GetComponent<tk2dTextMesh>();
            var slider = go.GetComponent<tk2dUIScrollbar>();
            // Buttons are checked first, so a button's own text shows only as its bracketed label;
            // tk2dUIToggleButton ones also show ": on" or ": off".
            if (button != null)
            {
                var toggle = button as tk2dUIToggleButton;
                screen.Append('[').Append(Label(button)).Append(toggle == null ? "" : toggle.IsOn ? ": on" : ": off").Append("]\n");
            }
            else if (slider != null)
            {
                // Two decimals, e.g. "SoundVolume: 0.50".
                screen.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1:0.00}\n", go.name, slider.Value);
            }
            else if (text != null && !string.IsNullOrEmpty(text.text) && !IsLabel(text))
            {
                // Free text only: empty texts and button labels are skipped.
                screen.Append(text.text).Append('\n');
            }
        }
        var popup = CurrentPopup;
        if (popup != null)
        {
            screen.Append("-- popup --\n").Append(popup.text.text).Append('\n');
            // Only buttons whose own object is active are listed, so a one-button popup prints
            // one.
            foreach (var button in new[] { popup.button1, popup.button2 }.Where(b => b.gameObject.activeSelf))
            {
                screen.Append('[').Append(Label(button)).Append("]\n");
            }
        }
        // TrimEnd drops the trailing newline.
        return screen.ToString().TrimEnd();
    }

    private static string CellText(Board board, StoneShiftCell cell)
    {
        var actor = cell.actor;
        // An empty cell prints '.', or '^' when it has terrain; otherwise the actor type's letter.
        char unit = actor == null ? (cell.hasTerrain ? '^' : '.') : Letters[(int)actor.type];
        // One mark per cell, by precedence: a captain's '*' over an attack point 'x', over a
        // highlighted move 'o', over '!' when the cell's transform has any child.
        char mark = actor != null && actor.isCaptain ? '*'
            : board.attackPoints.Contains(cell.point) ? 'x'
            : board.highlightedPoints.Contains(cell.point) ? 'o'
            : cell.transform.Cast<Transform>().Any() ? '!' : ' ';
        // Heroes print in upper case and enemies in lower case, e.g. an enemy Orc captain prints
        // "o*".
        return (actor != null && !actor.isEnemy ? char.ToUpper(unit) : unit).ToString() + mark;
    }
}
