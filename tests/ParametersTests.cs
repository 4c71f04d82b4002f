using System;
using LorreNix.Parameters;
using UnityEngine;
using Xunit;

public class ParametersTests : SceneTest
{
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
        ParametersManager manager = MakeManager("count", "speed", "on", "name", "volume", "level");
        SliderParameter slider = new SliderParameter { value = 0.5f };
        DropdownParameter dropdown = new DropdownParameter { value = 2 };
        ParametersManager.SetParameter("count", 3);
        ParametersManager.SetParameter("speed", 1.5f);
        ParametersManager.SetParameter("on", true);
        ParametersManager.SetParameter("name", "Ann");
        ParametersManager.SetParameter("volume", slider);
        ParametersManager.SetParameter("level", dropdown);

        Engine.LoadScene();

        Assert.True(manager == ParametersManager.instance);
        Assert.Equal(6, ParametersManager.GetParameters().Count);
        Assert.Equal("speed", ParametersManager.GetParameter("speed").parameterID);
        Assert.Equal(3, ParametersManager.GetParameter<int>("count"));
        Assert.Equal(1.5f, ParametersManager.GetParameter<float>("speed"));
        Assert.Equal(true, ParametersManager.GetParameter<bool>("on"));
        Assert.Equal("Ann", ParametersManager.GetParameter<string>("name"));
        Assert.Same(slider, ParametersManager.GetParameter<SliderParameter>("volume"));
        Assert.Same(dropdown, ParametersManager.GetParameter<DropdownParameter>("level"));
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
        Assert.Throws<NullReferenceException>(() => ParametersManager.GetParameter<int>("b"));
        Assert.Equal(0, ParametersManager.GetParameter_Int("b"));
        Assert.Equal(0f, ParametersManager.GetParameter_Float("b"));
        Assert.False(ParametersManager.GetParameter_Bool("b"));
        Assert.Null(ParametersManager.GetParameter_String("b"));
        Assert.Null(ParametersManager.GetParameter_Slider("b"));
        Assert.Null(ParametersManager.GetParameter_Dropdown("b"));

        GameObject second = Make("Second");
        second.AddComponent<ParametersManager>();
        Assert.True(second == null);
        Assert.True(manager == ParametersManager.instance);

        ParametersManager.instance = null;
        Assert.True(ParametersManager.Exists("a"));
        Assert.True(manager == ParametersManager.instance);
    }
}
