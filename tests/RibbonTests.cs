/*
 * Exercises the shared Ribbon singleton through fake controls and a RibbonUI that records
 * invalidations. Values stored under "#control.property" keys must come back through the get
 * callbacks, and only the control touched is invalidated. Clicks must run stored actions, and the
 * adaptee's ribbon XML reaches Office only when it fits the schema. Since Ribbon.Instance is
 * shared between tests, each test sets what it checks instead of relying on a clean state.
 */
using System;
using System.Collections.Generic;
using JalvoRio.PowerPointAddIn;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Xunit;

namespace JalvoRio.Tests
{
  public class RibbonTests
  {
    /// <summary>
    /// Carries only the id that the callbacks look up. It is internal so that other test classes
    /// can build controls too.
    /// </summary>
    internal class Control : IRibbonControl
    {
      public Control(String id) { Id = id; }
      public String Id { get; private set; }
    }

    /// <summary>
    /// Records "*" for a full invalidation and the control id for a single one, in call order.
    /// </summary>
    private class RecordingRibbonUI : IRibbonUI
    {
      public readonly List<String> Invalidated = new List<String>();
      public void Invalidate() { Invalidated.Add("*"); }
      public void InvalidateControl(String ControlID) { Invalidated.Add(ControlID); }
    }

    /// <summary>
    /// A valid ribbon holding the update button. The schema test below breaks it by swapping the
    /// button for a slider or cutting the string short.
    /// </summary>
    private const String ribbonXml =
      "<customUI xmlns='http://schemas.microsoft.com/office/2006/01/customui' onLoad='Load'><ribbon><tabs><tab idMso='TabHome'>" +
      "<group id='actions' getVisible='GetVisible'><button id='update' getLabel='GetLabel' getEnabled='GetEnabled' getVisible='GetVisible' onAction='OnAction' />" +
      "<menu id='menu-settings' label='Settings' getImage='GetImage'><button id='menu-settings-network' label='Network' onAction='OnAction' /></menu>" +
      "</group></tab></tabs></ribbon></customUI>";

    [Fact]
    public void LoadSetsTheUpdateButtonUpHidden()
    {
      RecordingRibbonUI ui = new RecordingRibbonUI();
      Ribbon.Instance.Load(ui);

      // The first thing Load does to the UI is a full invalidation.
      Assert.Equal("*", ui.Invalidated[0]);
      // After Load, the actions group and the update button are hidden but enabled, and the button
      // is labelled Update.
      Assert.False(Ribbon.Instance.GetVisible(new Control("actions")));
      Assert.False(Ribbon.Instance.GetVisible(new Control("update")));
      Assert.True(Ribbon.Instance.GetEnabled(new Control("update")));
      Assert.Equal("Update", Ribbon.Instance.GetLabel(new Control("update")));
    }

    [Fact]
    public void SetStoresUnderTheControlAndInvalidatesOnlyIt()
    {
      RecordingRibbonUI ui = new RecordingRibbonUI();
      Ribbon.Instance.RibbonUI = ui;

      Ribbon.Instance.Set("#share-link.label", "Share");
      // These two Sets, the second with a third argument of false, leave a single share-link entry
      // in the record.
      Ribbon.Instance.Set("#share-link.enabled", false, false);

      Assert.Equal(new[] { "share-link" }, ui.Invalidated);
      Assert.Equal("Share", Ribbon.Instance.GetLabel(new Control("share-link")));
      Assert.False(Ribbon.Instance.GetEnabled(new Control("share-link")));
    }

    [Fact]
    public void UnsetControlsAreEnabledVisibleAndUnlabelled()
    {
      // An id with nothing stored falls back to enabled, visible and an empty label.
      Control control = new Control("never-set");
      Assert.True(Ribbon.Instance.GetEnabled(control));
      Assert.True(Ribbon.Instance.GetVisible(control));
      Assert.Equal("", Ribbon.Instance.GetLabel(control));
    }

    [Fact]
    public void KeysWithDigitsOrWithoutHashAreRefused()
    {
      // A digit in the control name and a key without the leading hash are both refused with an
      // ArgumentException or one of its subclasses.
      Assert.ThrowsAny<ArgumentException>(() => Ribbon.Instance.Set("#slide2.label", "x"));
      Assert.ThrowsAny<ArgumentException>(() => Ribbon.Instance.Set("slide.label", "x"));
    }

    [Fact]
    public void OnActionRunsTheStoredActionAndIgnoresUnknownControls()
    {
      int clicks = 0;
      // A lambda needs a delegate type before it can be stored as a value, hence the cast to
      // Action.
      Ribbon.Instance.Set("#open-poll.onclick", (Action)(() => clicks++));

      Ribbon.Instance.OnAction(new Control("open-poll"));
      // A click on a control with nothing stored is ignored and does not throw.
      Ribbon.Instance.OnAction(new Control("no-such-control"));

      Assert.Equal(1, clicks);
    }

    [Fact]
    public void GetCustomUIReturnsTheAdapteesRibbonOnlyWhenItMatchesTheSchema()
    {
      RecordingAdaptee.LoadedAdapter();

      RecordingAdaptee.Ribbon = ribbonXml;
      // A ribbon that matches comes back unchanged for the presentation ribbon id.
      Assert.Equal(ribbonXml, Ribbon.Instance.GetCustomUI("Microsoft.PowerPoint.Presentation"));

      // A slider in place of the button, and the same XML cut to its first 40 characters, both
      // give an empty string.
      RecordingAdaptee.Ribbon = ribbonXml.Replace("<button id='update'", "<slider id='update'");
      Assert.Equal("", Ribbon.Instance.GetCustomUI("Microsoft.PowerPoint.Presentation"));

      RecordingAdaptee.Ribbon = ribbonXml.Substring(0, 40);
      Assert.Equal("", Ribbon.Instance.GetCustomUI("Microsoft.PowerPoint.Presentation"));
    }

    [Fact]
    public void UpdateClickWithTheChoiceMadeDisablesTheButtonAndGoesToTheDownload()
    {
      Adapter adapter = RecordingAdaptee.LoadedAdapter();
      Ribbon.Instance.Load(new RecordingRibbonUI());
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\JalvoRio")) {
        key.SetValue("AutoUpdate", 0, RegistryValueKind.DWord);
      }
      // The adaptee's shutdown runs on a task; a Remote of null keeps it off that thread here.
      Interface.AdapterShim remote = adapter.Remote;
      adapter.Remote = null;
      try {
        Ribbon.Instance.OnAction(new Control("update"));
      } finally {
        adapter.Remote = remote;
      }

      // After the click, the update button is disabled and relabelled Updating.
      Assert.False(Ribbon.Instance.GetEnabled(new Control("update")));
      Assert.Equal("Updating", Ribbon.Instance.GetLabel(new Control("update")));
    }
  }
}
