/*
 * Tests ParametersManager, which holds Parameter entries keyed by parameterID behind static
 * getters and setters that still work after a scene load, and Parameter's unit suffix texts. They
 * also test DropdownBlock, whose Unity Dropdown and DropdownParameter follow each other frame by
 * frame. When controlledByParameterManager is set, the block takes the manager's parameter by name
 * and builds its options in LocalizationManager's current language. OnValueChanged is recorded
 * into a list so that the tests can check how many changes each step raises.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using LorreNix.Parameters;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

public class ParametersTests : SceneTest
{
    /// <summary>
    /// Builds a manager with one empty Parameter per id, in the given order, so that each id can
    /// later be set with SetParameter.
    /// </summary>
    ParametersManager MakeManager(params string[] ids)
    {
        ParametersManager manager = Make("Parameters").AddComponent<ParametersManager>();
        foreach (string id in ids)
        {
            manager.parameters.Add(new Parameter { parameterID = id });
        }
        return manager;
    }

    [Fact]
    public void NamedParametersAreSetAndReadByIdAcrossSceneLoads()
    {
        MakeManager("count", "speed", "on", "name", "volume", "level");
        SliderParameter slider = new SliderParameter { value = 0.5f };
        DropdownParameter dropdown = new DropdownParameter { value = 2 };
        // One overload per value type; the last two store reference objects, which the Assert.Same
        // checks below expect back as the same instances.
        ParametersManager.SetParameter("count", 3);
        ParametersManager.SetParameter("speed", 1.5f);
        ParametersManager.SetParameter("on", true);
        ParametersManager.SetParameter("name", "Ann");
        ParametersManager.SetParameter("volume", slider);
        ParametersManager.SetParameter("level", dropdown);

        Engine.LoadScene();

        // The count is still six after the load, so the manager kept its list and added no
        // entries.
        Assert.Equal(6, ParametersManager.GetParameters().Count);
        Assert.Equal(3, ParametersManager.GetParameter<int>("count"));
        Assert.Equal(1.5f, ParametersManager.GetParameter<float>("speed"));
        Assert.Equal(true, ParametersManager.GetParameter<bool>("on"));
        Assert.Equal("Ann", ParametersManager.GetParameter<string>("name"));
        Assert.Same(slider, ParametersManager.GetParameter<SliderParameter>("volume"));
        Assert.Same(dropdown, ParametersManager.GetParameter<DropdownParameter>("level"));
        // The typed getters return the same values as the generic GetParameter<T> for known ids.
        Assert.Equal(3, ParametersManager.GetParameter_Int("count"));
        Assert.Equal(1.5f, ParametersManager.GetParameter_Float("speed"));
        Assert.True(ParametersManager.GetParameter_Bool("on"));
        Assert.Equal("Ann", ParametersManager.GetParameter_String("name"));
        Assert.Same(slider, ParametersManager.GetParameter_Slider("volume"));
        Assert.Same(dropdown, ParametersManager.GetParameter_Dropdown("level"));
    }

    [Fact]
    public void UnknownIdsSecondManagerAndLazyLookup()
    {
        ParametersManager manager = MakeManager("a");
        Assert.True(ParametersManager.Exists("a"));
        Assert.False(ParametersManager.Exists("b"));
        // For an unknown id the generic getter throws NullReferenceException, while each typed
        // getter below returns its type's default: 0, 0f, false or null.
        Assert.Throws<NullReferenceException>(() => ParametersManager.GetParameter<int>("b"));
        Assert.Equal(0, ParametersManager.GetParameter_Int("b"));
        Assert.Equal(0f, ParametersManager.GetParameter_Float("b"));
        Assert.False(ParametersManager.GetParameter_Bool("b"));
        Assert.Null(ParametersManager.GetParameter_String("b"));
        Assert.Null(ParametersManager.GetParameter_Slider("b"));
        Assert.Null(ParametersManager.GetParameter_Dropdown("b"));

        GameObject second = Make("Second");
        second.AddComponent<ParametersManager>();
        // A second manager is destroyed as soon as it is added, while the first one stays in
        // place.
        Assert.True(second == null);

        ParametersManager.instance = null;
        // Exists still finds "a" after the static instance is cleared, so the lookup does not
        // depend on that field being set.
        Assert.True(ParametersManager.Exists("a"));
    }

    [Fact]
    public void SuffixesFollowTheUnitEnumAndEndInEmptyText()
    {
        // There are ten suffix texts, one for each Suffixe value. Casting 10, one past the last
        // value, gives "" from both the static and the instance method.
        Assert.Equal(10, Parameter.GetSuffixes().Length);
        Assert.Equal("km∕h", Parameter.GetSuffixe(Parameter.Suffixe.VITESSE_KM_H));
        Assert.Equal("UA", new Parameter { parameterSuffixe = Parameter.Suffixe.UNITE_ARBITRAIRE }.GetSuffixe());
        Assert.Equal("", Parameter.GetSuffixe((Parameter.Suffixe)10));
        Assert.Equal("", new Parameter { parameterSuffixe = (Parameter.Suffixe)10 }.GetSuffixe());
    }

    /// <summary>
    /// One option with an English and a French entry, in the form DropdownParameter.options holds.
    /// </summary>
    static TranslatedTermList Terms(string english, string french)
    {
        return new TranslatedTermList
        {
            terms =
            {
                new TranslatedTermList.TranslatedTerm { language = "English", text = english },
                new TranslatedTermList.TranslatedTerm { language = "French", text = french }
            }
        };
    }

    /// <summary>
    /// The listener appends every value that the block reports, so the tests can check the order
    /// and the number of change events.
    /// </summary>
    DropdownBlock MakeBlock(List<int> changes)
    {
        GameObject go = Make("Level");
        DropdownBlock block = go.AddComponent<DropdownBlock>();
        block.Dropdown_AttachedDropdown = go.AddComponent<Dropdown>();
        block.OnValueChanged.AddListener(changes.Add);
        return block;
    }

    [Fact]
    public void DropdownAndParameterFollowEachOther()
    {
        List<int> changes = new List<int>();
        DropdownBlock block = MakeBlock(changes);
        block.Dropdown_AttachedDropdown.AddOptions(new List<string> { "Easy", "Hard" });
        // This frame already records the initial index 0. SetSelectedIndex(1) then records 1, and
        // setting the parameter back to 0 records 0 on the next frame, which gives the expected
        // sequence {0, 1, 0}.
        Engine.Frame();

        block.SetSelectedIndex(1);
        Engine.Frame();
        Assert.Equal(1, block.dropdownParameter.value);
        Assert.Equal("Hard", block.GetTextValue());

        block.dropdownParameter.value = 0;
        Engine.Frame();
        Assert.Equal(0, block.GetSelectedIndex());
        Assert.Equal(new[] { 0, 1, 0 }, changes);
    }

    [Fact]
    public void ManagedDropdownTakesTheManagersParameterInTheCurrentLanguage()
    {
        ParametersManager manager = MakeManager("level");
        DropdownParameter level = new DropdownParameter { value = 2, options = { Terms("Easy", "Facile"), Terms("Medium", "Moyen"), Terms("Hard", "Difficile") } };
        manager.parameters[0].valueDropdown = level;
        List<int> changes = new List<int>();
        DropdownBlock block = MakeBlock(changes);
        block.controlledByParameterManager = true;
        block.parameterName = "level";
        // Set before the first frame; the expected change list {1} shows that this is the only
        // change the block raises.
        block.SetValue(1);
        // The options are built during this frame, so they stay in French after the language is
        // set back to English, and GetTextValue gives "Moyen" for index 1.
        LocalizationManager.CurrentLanguage = "French";
        Engine.Frame();
        LocalizationManager.CurrentLanguage = "English";

        Assert.Equal(new[] { "Facile", "Moyen", "Difficile" }, block.Dropdown_AttachedDropdown.options.Select(o => o.text));
        Assert.Same(level, block.dropdownParameter);
        Assert.Equal(1, level.value);
        Assert.Equal("Moyen", block.GetTextValue());

        // The test expects that replacing the entry with a new DropdownParameter leaves the
        // manager holding the original object and raises no further change on the block.
        ParametersManager.SetParameter("level", new DropdownParameter());
        Engine.Frame();
        Assert.Same(level, ParametersManager.GetParameter_Dropdown("level"));
        Assert.Equal(new[] { 1 }, changes);
    }
}
