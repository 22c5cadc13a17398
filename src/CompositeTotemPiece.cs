/*
 * Totem top components that extend CompositeTotemPiece so that each model's eye object becomes the
 * emissive renderer. Each subclass calls the base SetData first. It then searches its GameObject's
 * children for a fixed name and, when that child is found, takes its Renderer. If the child is
 * missing, this code leaves emissiveRenderer unchanged.
 */
using DiskCardGame;
using InscryptionAPI.Helpers.Extensions;
using UnityEngine;

// pretty much just building off the simple composite totem piece script
// just done in such a was as to make sure the eyes working internally

public class CatTotem : CompositeTotemPiece
{
    public override void SetData(DiskCardGame.ItemData data)
    {
        // Base SetData runs first, so the eye renderer set afterwards is the one kept.
        base.SetData(data);
        GameObject eyes = gameObject.FindChild("EYES");
        if (eyes != null)
        {
            emissiveRenderer = eyes.GetComponent<Renderer>();
        }
    }
}

public class FishTotem : CompositeTotemPiece
{
    public override void SetData(DiskCardGame.ItemData data)
    {
        base.SetData(data);
        GameObject eyes = gameObject.FindChild("FishEyes");
        if (eyes != null)
        {
            emissiveRenderer = eyes.GetComponent<Renderer>();
        }
    }
}

public class MouseTotem : CompositeTotemPiece
{
    public override void SetData(DiskCardGame.ItemData data)
    {
        base.SetData(data);
        GameObject eyes = gameObject.FindChild("eyes");
        if (eyes != null)
        {
            emissiveRenderer = eyes.GetComponent<Renderer>();
        }
    }
}

public class ZombieTotem : CompositeTotemPiece
{
    public override void SetData(DiskCardGame.ItemData data)
    {
        base.SetData(data);
        GameObject eyes = gameObject.FindChild("FishEyes");
        if (eyes != null)
        {
            emissiveRenderer = eyes.GetComponent<Renderer>();
        }
    }
}
