/// <summary>
/// Holds one row of the scenario table: a state, a step within it, and the scenario ID for that
/// pair.
/// </summary>
public class TutorialScenarioData
{
    public TutorialState state_;
    public int number_;
    public string scenarioId_;

    public TutorialScenarioData(TutorialState _state, int _number, string _scenarioId)
    {
        state_ = _state;
        number_ = _number;
        scenarioId_ = _scenarioId;
    }
}
