/*
 * Uses the base Carousel behaviour unchanged, adding no members of its own.
 */
using UnityEngine;

namespace GameFramework.UI
{
    public class Carousel_Badges : Carousel
    {
 

    }
}
