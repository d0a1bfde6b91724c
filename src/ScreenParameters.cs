/*
 * Bundles a game instance with an optional object array; SpawnScreen hands it to a spawned
 * screen's ParametersHolder.
 */
using System;

[Serializable]
public class ScreenParameters
{
    public GameInstance _gameInstances;
    public object[] parameters;

    public ScreenParameters(object[] parameters, GameInstance gameInstance)
    {
        this.parameters = parameters;
        _gameInstances = gameInstance;
    }

    public ScreenParameters(GameInstance gameInstance)
    {
        _gameInstances = gameInstance;
    }

    public ScreenParameters()
    {
    }
}
