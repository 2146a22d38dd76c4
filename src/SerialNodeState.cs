/*
 * One net map node's saved state, keyed by its level name.
 */
using System;

[Serializable]
public class SerialNodeState {
    public string name;
    public NodeState state;
    public ConvoState convoState;
}
