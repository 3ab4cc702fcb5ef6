/*
 * A bot that leaves a trail. Each time it handles its tile, it creates a Paint object on that cell
 * and registers it with the level.
 */
using System;
using UnityEngine;

public class SlugBot : Bot
{
    override public void InteractWithTile()
    {
        base.InteractWithTile();

        Level level = GamePlay.Instance.Level;
        Vector3 pos =  level.Tiles[Row, Column].CenterPos();
        // The paint is centred on the tile, with a z 0.1 less than the tile's.
        pos.z = level.Tiles[Row, Column].Position.z - .1f;

        Paint paint = new GameObject("paint").AddComponent<Paint>();
        paint.Position = pos;
        paint.transform.parent = level.transform;
        paint.Row = Row; paint.Column = Column;
        // The paint is registered both on its grid cell and in ObjectsList, the same two places
        // Bomb removes itself from.
        level.AddObject(Row, Column, paint);
        level.ObjectsList.Add(paint);
    }

    new protected void Awake()
    {
        base.Awake();
        Type = ObjectType.PainterBot;
        _deathSpriteName = "slug_death_";
        _deathSound = "Audio/Sfx/Animation-Slug-2";
        _harmColor = new Color(0.373f, 1.0f, 0.125f, 0.8f);
    }
}
