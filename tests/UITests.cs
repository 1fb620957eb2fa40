/*
 * Tests that UI elements built in code bind to panels loaded from resources through UIController.
 * Each test loads a panel, attaches an element tree under the panel's name and runs a frame before
 * checking the panel's callbacks, properties and active state. The tests cover key prefixing for
 * sub-elements, show and hide in either load order, and widget callbacks.
 */
using FennoBex;
using FennoBex.UI;
using SynoRel.observable;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class UITests
    {
        static AGUIPanel LoadPanel(string name)
        {
            // The root is loaded only when no "UI Parent" object exists, so later calls in the
            // same run reuse it.
            if (GameObject.Find("UI Parent") == null) UIController.instance.loadRoot("UI/UI Parent");
            return UIController.instance.loadPanel("UI/" + name);
        }

        [Fact]
        public void AttachSubMapPrefixesAndFollowsTheChildThroughThePanelScope()
        {
            var panel = LoadPanel("AttachPanel");
            var screen = new UIPanelElement();
            var button = new ButtonElement();
            var list = new UISequence<int>();
            screen.attachSubMap(button, "ok");
            // With a null name the list's keys get no prefix, so its sequence appears on the panel
            // as "items", not under a prefixed key.
            screen.attachSubMap(list, null);
            UIController.instance.attachUI("AttachPanel", screen);
            Application.RunFrame();

            Assert.NotNull(panel.getCallback("ok.onLeftClick"));
            var rows = new MutableSeq<int>();
            list.setSequence(rows);
            Assert.Same(rows, panel.getProperty("items"));
            // Each set is pushed to the panel under "ok.label", and remove deletes that key rather
            // than leaving a stale value.
            button["label"] = "A";
            Assert.Equal("A", panel.getProperty("ok.label"));
            button["label"] = "B";
            Assert.Equal("B", panel.getProperty("ok.label"));
            button.remove("label");
            Assert.False(panel.contains("ok.label"));
        }

        [Fact]
        public void PanelObjectFollowsShowAndHideWhicheverComesFirstClaimOrAttach()
        {
            var attachedFirst = new UIPanelElement();
            var before = LoadPanel("AttachedFirst");
            // The panel is loaded before attaching, yet it stays inactive until showPanel is
            // called.
            UIController.instance.attachUI("AttachedFirst", attachedFirst);
            Application.RunFrame();
            Assert.False(before.gameObject.activeSelf);
            attachedFirst.showPanel();
            Assert.True(before.gameObject.activeSelf);

            var claimedFirst = new UIPanelElement();
            var after = LoadPanel("ClaimedFirst");
            // Here the frame runs before attaching, so the panel exists before any element claims
            // it; show and hide must still switch it.
            Application.RunFrame();
            UIController.instance.attachUI("ClaimedFirst", claimedFirst);
            Assert.False(after.gameObject.activeSelf);
            bool? enabled = null;
            claimedFirst.onEnable = b => enabled = b;
            claimedFirst.showPanel();
            Assert.True(after.gameObject.activeSelf);
            claimedFirst.hidePanel();
            Assert.False(after.gameObject.activeSelf);
            // hidePanel also reports false through onEnable.
            Assert.False(enabled);
        }

        [Fact]
        public void WidgetCallbacksStoreTheirValueAndRunTheHandler()
        {
            var screen = new UIPanelElement();
            var slider = new SliderElement();
            var toggle = new ToggleElement();
            var input = new ValueInputElement();
            float slid = -1;
            bool toggled = false;
            slider.onSliderChanged = v => slid = v;
            toggle.onToggle = b => toggled = b;
            screen.attachSubMap(slider, "s");
            screen.attachSubMap(toggle, "t");
            screen.attachSubMap(input, "i");
            var panel = LoadPanel("WidgetPanel");
            UIController.instance.attachUI("WidgetPanel", screen);
            Application.RunFrame();

            // The panel callback runs the handler and stores the value (2). setSliderValue then
            // changes the property to 5 but leaves slid at 2, so setting it from code does not run
            // the handler.
            panel.getCallback("s.onValueChanged")(2f);
            Assert.Equal(2f, slid);
            Assert.Equal(2f, panel.getProperty("s.value"));
            slider.setSliderValue(5f);
            Assert.Equal(5f, panel.getProperty("s.value"));
            Assert.Equal(2f, slid);

            panel.getCallback("t.onValueChanged")(true);
            Assert.True(toggled);
            Assert.Equal(true, panel.getProperty("t.isOn"));

            // The text callback both sets currentValue and mirrors it into "i.text".
            panel.getCallback("i.onValueChanged")("Ada");
            Assert.Equal("Ada", input.currentValue);
            Assert.Equal("Ada", panel.getProperty("i.text"));
        }
    }
}
