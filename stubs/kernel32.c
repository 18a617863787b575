/*
 * Stand-in for KERNEL32.DLL on systems that have none: the four functions of the Windows profile
 * API that CIniFile calls. Strings come and go as UTF-16, as CharSet.Unicode passes them; GLib's
 * GKeyFile reads and writes the INI file itself.
 */
#include <glib.h>
#include <stdlib.h>
#include <string.h>

static gchar *utf8(const gunichar2 *s)
{
    return s ? g_utf16_to_utf8(s, -1, NULL, NULL, NULL) : NULL;
}

/* A missing file loads as an empty one; FALSE when the file is there but can't be read. */
static gboolean load(GKeyFile *kf, const gchar *path)
{
    return g_key_file_load_from_file(kf, path, G_KEY_FILE_KEEP_COMMENTS, NULL)
        || !g_file_test(path, G_FILE_TEST_EXISTS);
}

/* Appends text as UTF-16, with its ending null when ended. */
static void append(GArray *chars, const gchar *text, gboolean ended)
{
    glong n = 0;
    gunichar2 *wide = g_utf8_to_utf16(text, -1, NULL, &n, NULL);

    if (wide)
        g_array_append_vals(chars, wide, n + (ended ? 1 : 0));
    g_free(wide);
}

/* Copies chars into out, ended by a null; a list that is cut still ends with two nulls. */
static guint32 fill(gunichar2 *out, guint32 size, GArray *chars, gboolean list)
{
    guint32 len = chars->len, cut = list ? 2 : 1;

    if (size < cut)
        return 0;
    if (len + 1 > size) {
        len = size - cut;
        out[size - 1] = 0;
    }
    memcpy(out, chars->data, len * sizeof(gunichar2));
    out[len] = 0;
    return len;
}

guint32 GetPrivateProfileString(const gunichar2 *app, const gunichar2 *key, const gunichar2 *def,
                                gunichar2 *out, guint32 size, const gunichar2 *file)
{
    gchar *path = utf8(file), *group = utf8(app), *name = utf8(key);
    GKeyFile *kf = g_key_file_new();
    GArray *chars = g_array_new(FALSE, FALSE, sizeof(gunichar2));
    gboolean list = group == NULL || name == NULL;
    guint32 res;

    load(kf, path);
    if (list) {
        gchar **names = group ? g_key_file_get_keys(kf, group, NULL, NULL) : g_key_file_get_groups(kf, NULL);

        for (gchar **n = names; n && *n; n++)
            append(chars, *n, TRUE);
        g_strfreev(names);
    } else {
        gchar *value = g_key_file_get_value(kf, group, name, NULL), *fallback = utf8(def);

        append(chars, value ? value : fallback ? fallback : "", FALSE);
        g_free(value);
        g_free(fallback);
    }
    res = fill(out, size, chars, list);
    g_array_free(chars, TRUE);
    g_key_file_free(kf);
    g_free(path);
    g_free(group);
    g_free(name);
    return res;
}

guint32 GetPrivateProfileInt(const gunichar2 *app, const gunichar2 *key, gint32 def, const gunichar2 *file)
{
    gchar *path = utf8(file), *group = utf8(app), *name = utf8(key), *value = NULL;
    GKeyFile *kf = g_key_file_new();
    guint32 res = def;

    if (group && name) {
        load(kf, path);
        value = g_key_file_get_value(kf, group, name, NULL);
    }
    if (value)
        res = strtol(value, NULL, 10);
    g_free(value);
    g_key_file_free(kf);
    g_free(path);
    g_free(group);
    g_free(name);
    return res;
}

guint32 WritePrivateProfileString(const gunichar2 *app, const gunichar2 *key, const gunichar2 *text,
                                  const gunichar2 *file)
{
    gchar *path = utf8(file), *group = utf8(app), *name = utf8(key), *value = utf8(text);
    GKeyFile *kf = g_key_file_new();
    gboolean ok = group && name && value && load(kf, path);

    if (ok) {
        g_key_file_set_value(kf, group, name, value);
        ok = g_key_file_save_to_file(kf, path, NULL);
    }
    g_key_file_free(kf);
    g_free(path);
    g_free(group);
    g_free(name);
    g_free(value);
    return ok;
}

/* list holds "key=value" strings, each ended by a null, and one more null; NULL deletes the section. */
guint32 WritePrivateProfileSection(const gunichar2 *app, const gunichar2 *list, const gunichar2 *file)
{
    gchar *path = utf8(file), *group = utf8(app);
    GKeyFile *kf = g_key_file_new();
    gboolean ok = group && load(kf, path);
    glong read = 0;

    if (ok) {
        g_key_file_remove_group(kf, group, NULL);
        for (const gunichar2 *p = list; p && *p; p += read + 1) {
            gchar *line = g_utf16_to_utf8(p, -1, &read, NULL, NULL), *eq = line ? strchr(line, '=') : NULL;

            if (eq) {
                *eq = 0;
                g_key_file_set_value(kf, group, g_strstrip(line), eq + 1);
            }
            g_free(line);
        }
        ok = g_key_file_save_to_file(kf, path, NULL);
    }
    g_key_file_free(kf);
    g_free(path);
    g_free(group);
    return ok;
}
