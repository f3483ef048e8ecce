/// <summary>
/// How a BuyableEffect acts: ADD scales its value by level, MULTIPLY reads it as a percentage.
/// </summary>
public enum Operator {
    ADD,MULTIPLY
}
