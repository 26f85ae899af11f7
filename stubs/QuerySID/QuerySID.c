/*
 * Stand-in for QuerySID.dll, the native library that answers, for a Windows session, its user's
 * SID and the SIDs and names of the accounts it belongs to. Built into libQuerySID.so, which Mono
 * loads for DllImport("QuerySID.dll").
 *
 * This machine has one user session, so every session id stands for the user running the
 * process. SIDs take the form Samba gives Unix users and groups: S-1-22-1-<uid> and
 * S-1-22-2-<gid>. Lists are separated by ';'. The answer is written to the caller's buffer as
 * UTF-16 with a terminating zero; a buffer too small for it gives false and is left as it is.
 */
#include <grp.h>
#include <pwd.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* The process's groups: its group first, then the supplementary groups without repeats. */
static int query_groups(gid_t **groups)
{
	int count = getgroups(0, NULL);
	int kept = 1;
	*groups = malloc(sizeof(gid_t) * (count + 1));
	(*groups)[0] = getgid();
	getgroups(count, *groups + 1);
	for (int index = 1; index <= count; index++)
	{
		if ((*groups)[index] != (*groups)[0])
			(*groups)[kept++] = (*groups)[index];
	}
	return kept;
}

/* Appends text to a growing string, with a ';' before all but the first item. */
static void append(char **list, size_t *length, const char *text)
{
	size_t size = strlen(text) + 2;
	*list = realloc(*list, *length + size);
	*length += sprintf(*list + *length, "%s%s", *length > 0 ? ";" : "", text);
}

/* Writes UTF-8 text to the buffer as UTF-16; false when the buffer is too small. */
static int write_utf16(char *text, uint16_t *buffer, int bufferSize)
{
	uint16_t *units = malloc(sizeof(uint16_t) * (strlen(text) * 2 + 1));
	int count = 0;
	for (const unsigned char *next = (const unsigned char *)text; *next != 0; )
	{
		uint32_t code = *next++;
		int more = code >= 0xF0 ? 3 : code >= 0xE0 ? 2 : code >= 0xC0 ? 1 : 0;
		code &= more == 0 ? 0x7F : 0x3F >> more;
		for (; more > 0 && (*next & 0xC0) == 0x80; more--)
			code = (code << 6) | (*next++ & 0x3F);
		if (code >= 0x10000)
		{
			units[count++] = (uint16_t)(0xD800 + ((code - 0x10000) >> 10));
			code = 0xDC00 + ((code - 0x10000) & 0x3FF);
		}
		units[count++] = (uint16_t)code;
	}
	int fits = buffer != NULL && count < bufferSize;
	if (fits)
	{
		memcpy(buffer, units, sizeof(uint16_t) * count);
		buffer[count] = 0;
	}
	free(units);
	free(text);
	return fits;
}

int QueryUserSid(int sessionId, uint16_t *userSid, int sidBufferSize)
{
	char *sid = malloc(32);
	sprintf(sid, "S-1-22-1-%u", (unsigned)getuid());
	return write_utf16(sid, userSid, sidBufferSize);
}

int QueryAccountSids(int sessionId, uint16_t *userSid, int sidBufferSize)
{
	gid_t *groups;
	int count = query_groups(&groups);
	char *list = NULL, sid[32];
	size_t length = 0;
	for (int index = 0; index < count; index++)
	{
		sprintf(sid, "S-1-22-2-%u", (unsigned)groups[index]);
		append(&list, &length, sid);
	}
	free(groups);
	return write_utf16(list, userSid, sidBufferSize);
}

int QueryAccountNames(int sessionId, uint16_t *accountNames, int bufferSize)
{
	struct passwd *user = getpwuid(getuid());
	if (user == NULL)
		return 0;
	gid_t *groups;
	int count = query_groups(&groups);
	char *list = NULL;
	size_t length = 0;
	append(&list, &length, user->pw_name);
	for (int index = 0; index < count; index++)
	{
		struct group *group = getgrgid(groups[index]);
		if (group != NULL)
			append(&list, &length, group->gr_name);
	}
	free(groups);
	return write_utf16(list, accountNames, bufferSize);
}
