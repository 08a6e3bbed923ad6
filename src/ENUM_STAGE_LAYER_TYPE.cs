/// <summary>Map layer types, the same codes as StageMapLayer.MapLayerType.</summary>
public enum ENUM_STAGE_LAYER_TYPE {
    STATIC,
    PHYSIC,
    DECORATE,
    EFFECT
}
