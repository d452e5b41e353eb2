/*
 * Input for a kitchen item action, carrying only an event id.
 */
namespace Belbeza.Core.Kitchen;

public sealed record KitchenItemActionInput(string EventId);
