/// <summary>Element ids by name (as ElementConfig numbers them: 0 none, 2 water).</summary>
public enum ElementCode {
    None = ElementConfig.ELEMENT_NONE,
    Water = 2
}
