/*
 * Caches the Type objects that CreateTooltip tests a value's runtime type against when it picks a
 * tooltip class. Because these are static fields of a generic class, each closed DesktopTooltip<T>
 * holds its own copy, filled once by its type initializer.
 */
using JalbeVia.Structures;
using FensaLia.Darza.Game.UI.Attainments.TooltipObjects;
using FensaLia.Nodes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia;
using System;
using FensaLia.Darza.Game.Objects;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Desktop.Tooltips;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips {
  public abstract partial class DesktopTooltip<T> : Tooltip<T> {
    /// <summary>
    /// Declaration order here does not set the check order; CreateTooltip tests these types in its
    /// own sequence, starting with Character.
    /// </summary>
    private static readonly Type _itemType = typeof(Item);
    private static readonly Type _charType = typeof(Character);
    private static readonly Type _scoreType = typeof(ScoreInfo);
    private static readonly Type _shieldRankType = typeof(ShieldRankInfo);
    private static readonly Type _ixvatecTestType = typeof (IxvatecTestObject);
    /// <summary>
    /// Declared among the others but tested last in CreateTooltip. Only values that match none of
    /// the specific types reach the generic text tooltip.
    /// </summary>
    private static readonly Type _stringType = typeof(string);
    private static readonly Type _titlesInfoType = typeof(DesktopTitlesObject);
    private static readonly Type _platinoInfoType = typeof(PlatinosStoreObject);
    private static readonly Type _essenceMenuType = typeof(DesktopEssencesMenuObject);
    private static readonly Type _essenceCollectType = typeof(DesktopEssencesCollectPageObject);
    private static readonly Type _essenceExchangeType = typeof(DesktopEssencesExchangePageObject);
    private static readonly Type _emotesPageType = typeof(DesktopEmotesPageObject);
    private static readonly Type _dailyGoldType = typeof(AttainmentsDailyGoldObject);
    private static readonly Type _attainmentsMainMenu = typeof(AttainmentsMainMenuObject);
    private static readonly Type _attainmentsChroniclePage = typeof(AttainmentsChroniclePageObject);
    private static readonly Type _attainmentsLeaderboardPage = typeof(AttainmentsLeaderboardPageObject);
    private static readonly Type _attainmentsShopPage = typeof(AttainmentsShopPageObject);
    private static readonly Type _attainmentsTitlesPage = typeof(AttainmentsTitlesPageObject);
    /// <summary>
    /// Written fully qualified because the type lives outside the imported namespaces.
    /// </summary>
    private static readonly Type _guildMemberInfo = typeof(WelleMex.Structures.Guilds.GuildMemberInfo);
  }
}
