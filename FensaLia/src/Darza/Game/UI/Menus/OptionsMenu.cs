/*
 * Builds a full-screen options overlay: a row of tappable page titles across the top, with the
 * selected page's content shown beneath it. The constructor creates five pages through AddPage,
 * and each page's title label is mapped both ways to its page so that a tap can find the page to
 * show. SelectPage swaps which page node is attached and recolours the titles. When the overlay is
 * added to a scene, Close (and, outside the main menu, Main Menu) labels join the same row, and
 * the whole row is spaced again. Removal flushes settings, clears the static Opened/Instance state
 * and gives back the scene's MenuCount slot.
 */
using System.Collections.Generic;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using FensaLia.Nodes.Interfaces;
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.Menus;
using FensaLia.Darza.Game.UI.Menus.RatOptions;
using FensaLia.Darza.Networking;
using JalbeVia.Structures;
using WelleMex.WebResponses;
using Microsoft.Xna.Framework;
using WelleMex;
using Microsoft.Xna.Framework.Input.Touch;
using Color = Microsoft.Xna.Framework.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace FensaLia.Darza.Game.UI.Menus;

public class OptionsMenu : SpriteNode
{
    /// <summary>
    /// Every label in the top row, in the order it was added: page titles first, then Main Menu (if
    /// any) and Close. PositionLabels spaces the labels by their index in this list.
    /// </summary>
    private readonly List<LabelNode> _topLabels = new();
    /// <summary>
    /// Page-to-label lookup, which SelectPage uses to recolour titles. _labelPages is the reverse
    /// map, used by the title tap handlers.
    /// </summary>
    private readonly Dictionary<OptionMenu.OptionPage,LabelNode> _pageLabels = new();
    private readonly Dictionary<LabelNode,OptionMenu.OptionPage> _labelPages = new();
    private readonly Color _notSelectedPageColor = new(0.6f, 0.6f, 0.6f, 1);

    /// <summary>
    /// Indexed by PageId, because AddPage inserts each page at its id.
    /// </summary>
    private List<OptionMenu.OptionPage> pages = new ();
    
    /// <summary>
    /// Cleared whenever the menu is removed and by the Main Menu action.
    /// </summary>
    public static bool Opened;
    /// <summary>
    /// Set in OnAddToScene and cleared in OnRemoveFromScene, so it is non-null only while the menu
    /// is in a scene.
    /// </summary>
    public static OptionsMenu Instance;
    
    /// <summary>
    /// Mirrors the PageId of the page on screen.
    /// </summary>
    public int CurrentPage;
    
    private OptionMenu.OptionPage _currentPage;

    public OptionsMenu(Vector2 screenSize, int currentPage = 0) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
    {
        SampleState = SampleStates.Point;
        // Four pixels larger than the screen; OnAddToScene subtracts the same 4 to get the screen
        // size back.
        Size = screenSize + new Vector2(4);
        Touchable = true;
        Color = Color.Black * 0.7f;

        // Each title label is scaled to 4.5% of the screen height, e.g. 36 for a 800-high screen.
        float size = screenSize.Y * 0.045f;
        // Pages get the full width and 80% of the height, matching the 0.8 ParentAnchor that
        // AddPage gives them.
        Vector2 p = new Vector2(screenSize.X, screenSize.Y * 0.8f);
        OptionMenu.MobileGraphicsPage graphicsPage = new(p);
        
        // The ids 0–4 must match the OptionPage enum order, which the second constructor casts to
        // an index.
        AddPage(graphicsPage, size, 0);
        AddPage(new OptionMenu.MobileGameplayPage(p), size, 1);
        AddPage(new OptionMenu.MobileChatPage(p), size, 2);
        AddPage(new OptionMenu.DesktopAudioPage(p), size, 3);
        AddPage(new OptionMenu.DesktopAccountPage(p), size, 4);
        
        // Spaces only the five page titles for now; OnAddToScene spaces the row again after adding
        // its labels.
        PositionLabels();
        
        // currentPage must be 0–4, or the list index throws.
        SelectPage(pages[currentPage]);
    }

    /// <summary>
    /// Opens the menu on a page named by its place in the list the constructor builds.
    /// </summary>
    public OptionsMenu(Vector2 screenSize, OptionPage page) : this(screenSize, (int)page)
    {
    }

    /// <summary>
    /// The pages in the order the constructor adds them, so each value is that page's index.
    /// Touch is the gameplay page of the touch controls (MobileGameplayPage).
    /// </summary>
    public enum OptionPage
    {
        Graphics,
        Touch,
        Chat,
        Audio,
        Account
    }

    protected override void OnAddToScene(Scene scene)
    {
        base.OnAddToScene(scene);
        Instance = this;

        Vector2 frameSize = Size - new Vector2(4);
        float labelSize = frameSize.Y * 0.045f;

        // Main Menu is offered only when the overlay sits over a scene other than the main menu.
        if (scene is not MainMenuScene)
        {
            LabelNode logoutLabel = new LabelNode();
            logoutLabel.Font = GameFont.Jaunt32;
            logoutLabel.ScaleTo(labelSize);
            logoutLabel.Origin = new Vector2(0.5f, 1);
            logoutLabel.Touchable = true;
            logoutLabel.TouchColorShift = true;
            logoutLabel.ParentAnchor = new Vector2(0, 0.96f);
            logoutLabel.Text = "Main Menu";
            logoutLabel.Color = ColorUtils.GetColor("#775d85", 1);
            logoutLabel.SampleState = SampleStates.Point;
            logoutLabel.UseHoverCursor = true;
            logoutLabel.OnTouchEnd = (n, t, c) =>
            {
                // The action runs only when c is true; the other menus name this parameter
                // contains.
                if (!c) return;
                // Settings are flushed and Opened cleared before disconnecting, so nothing depends
                // on OnRemoveFromScene running.
                GameSettings.Flush();
                Opened = false;
                Client.Disconnect("Options Menu", true);
                Queue.Disonnect(false);
            };
            AddLabel(logoutLabel);
        }

        LabelNode closeLabel = new LabelNode();
        closeLabel.Font = GameFont.Jaunt32;
        closeLabel.ScaleTo(labelSize);
        closeLabel.Origin = new Vector2(0.5f, 1);
        closeLabel.Touchable = true;
        closeLabel.TouchColorShift = true;
        closeLabel.ParentAnchor = new Vector2(0, 0.96f);
        closeLabel.Text = "Close";
        closeLabel.SampleState = SampleStates.Point;
        closeLabel.Color = ColorUtils.GetColor("#FF3F3F", 1);
        closeLabel.SampleState = SampleStates.Point;
        closeLabel.UseHoverCursor = true;
        closeLabel.OnTouchEnd = (n, t, c) =>
        {
            if (!c) return;
            // Removal runs OnRemoveFromScene, which does the flush and state cleanup.
            RemoveFromParent();
        };
        AddLabel(closeLabel);

        // For example, with 5 titles plus Main Menu and Close there are 7 labels; on an 800-wide
        // overlay the spacing is 800/8 = 100, so the labels sit at x = 100…700.
        PositionLabels();
        
        // Paired with the decrement in OnRemoveFromScene.
        scene.MenuCount++;
    }

    public override void OnDamage()
    {
        // Damage closes the overlay before the base handling runs.
        RemoveFromParent();
        base.OnDamage();
    }

    protected override void OnRemoveFromScene(Scene scene)
    {
        base.OnRemoveFromScene(scene);
        GameSettings.Flush();
        Opened = false;
        Instance = null;
        scene.MenuCount--;
    }

    private void AddPage(OptionMenu.OptionPage page, float labelSize, int id)
    {
        LabelNode pageLabel = new LabelNode();
        pageLabel.Font = GameFont.Jaunt32;
        pageLabel.ScaleTo(labelSize);
        pageLabel.Origin = new Vector2(0.5f, 1);
        pageLabel.Touchable = true;
        pageLabel.TouchColorShift = true;
        pageLabel.ParentAnchor = new Vector2(0, 0.96f);
        pageLabel.Color = _notSelectedPageColor;
        pageLabel.Text = page.Title;
        pageLabel.OnTouchEnd = (n, t, c) =>
        {
            if (!c) return;
            LabelNode label = n as LabelNode;
            if (label == null) return;
            // Looks the page up from the tapped label, so each title opens its own page without a
            // per-page closure.
            SelectPage(_labelPages[label]);
        };
        pageLabel.SampleState = SampleStates.Point;
        pageLabel.UseHoverCursor = true;
        AddLabel(pageLabel);
        _pageLabels[page] = pageLabel;
        _labelPages[pageLabel] = page;

        page.PageId = id;
        page.ParentAnchor = new Vector2(0, 0.8f);
        page.Origin = new Vector2(0, 1);
        // Insert at id works only while ids arrive as 0, 1, 2… in order; an id beyond the list
        // count throws.
        pages.Insert(id, page);
    }

    private void SelectPage(OptionMenu.OptionPage page)
    {
        CurrentPage = page.PageId;
        // On the first call there is no previous page to detach or grey out.
        if (_currentPage != null)
        {
            _pageLabels[_currentPage].Color = _notSelectedPageColor;
            _currentPage.RemoveFromParent();
        }
        _currentPage = page;
        AddChild(_currentPage);
        _pageLabels[page].Color = Color.White;
    }

    private void AddLabel(LabelNode label)
    {
        _topLabels.Add(label);
        AddChild(label);
    }

    private void PositionLabels()
    {
        // Guard against an empty row; it also skips the division when there is nothing to place.
        if (_topLabels.Count == 0) return;
        // Splits the width into count+1 gaps, so the labels are evenly spaced with a margin of one
        // gap at each end.
        float space = Size.X / (_topLabels.Count + 1);
        for (var i = 0; i < _topLabels.Count; i++)
        {
            LabelNode label = _topLabels[i];
            label.Position.X = space + (space * i);
        }
    }
}
