/*
 * Empty marker types that serve as EventManager event keys for lifecycle and turn notifications.
 */
using UnityEngine;
public class GameEvent
{
}

public class AwakenCompletedEvent : GameEvent
{

}

public class InitCompletedEvent : GameEvent
{
 
}

public class InitDependenciesEvent : GameEvent
{

}

public class TurnActionEvent : GameEvent
{

}
