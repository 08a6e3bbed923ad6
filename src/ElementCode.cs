/// <summary>Element ids by name (as ElementConfig numbers them: 2 water).</summary>
public enum ElementCode {
    Water = 2
}
