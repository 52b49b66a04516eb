/*
 * Implemented by types that expose a rigid body state.
 */
namespace ElleVo.NavViewCore.Observations {
    public interface IHaveBodyState {
        IBodyState RigidBodyState { get; }
    }
}
