/*
 * Names four pizza sections: flavors, crust, dough and ingredients.
 */
namespace Belbeza.Desktop.ViewModels;

public enum PizzaSection
{
    Flavors,
    Crust,
    Dough,
    Ingredients,
}
